/*
 * Lets cars react to touches even while this tool is not the active one. A touch-down or click
 * near a car is forwarded to the car and reported as handled, unless the world editor menu is
 * showing. While active, the tool claims no touches and lets the player pan the world view. Its
 * inactive handling also works while visiting.
 */
using RALREVAN.WB;
using UnityEngine;

namespace RALREVAN.WB2D
{
    public class Tool_CarClicker : Tool
    {
        #region INHERITED

        public override void Activate()
        {
            base.Activate();
        }

        public override bool Handle_TouchDownAtGridLocation_WhenInactive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
        {
            // While the world editor menu is showing, the touch is not consumed here.
            if (Menu_WorldEditor.Get.Showing)
            {
                return false;
            }

            // The car is found from the precise grid location; returning true reports the touch as
            // handled.
            Car pCar = CarManager.Get.GetCarNearTouchedGridLocation(vPreciseGridLocation);
            if (pCar != null)
            {
                pCar.OnDown();
                return true;
            }

            return false;
        }

        public override bool Handle_TouchClickAtGridLocation_WhenInactive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
        {
            if (Menu_WorldEditor.Get.Showing)
            {
                return false;
            }

            Car pCar = CarManager.Get.GetCarNearTouchedGridLocation(vPreciseGridLocation);
            if (pCar != null)
            {
                pCar.OnClick();
                return true;
            }

            return false;
        }

        public override bool Handle_TouchDownAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
        {
            return false;
        }

        public override bool Handle_TouchMoveAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation, out bool bAllowUserControlledWorldViewMovement, out bool bAllowWorldViewAutoScroll)
        {
            // While the tool is active, dragging pans the world view and edge auto-scroll stays
            // off.
            bAllowUserControlledWorldViewMovement = true;
            bAllowWorldViewAutoScroll = false;
            return false;
        }

        public override bool Handle_TouchUpAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
        {
            return false;
        }

        public override void Deactivate()
        {
            base.Deactivate();
        }

        public override void Notify_WorldViewChanged()
        {
            base.Notify_WorldViewChanged();
        }

        public override bool AllowInactiveFunctionsWhenVisiting()
        {
            // Inactive touch handling stays enabled while visiting.
            return true;
        }

        #endregion // INHERITED
    }
}

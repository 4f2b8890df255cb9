namespace RALREVAN.WB
{
    /// <summary>
    /// Base of the scene entry component of the world layer. Unity calls these messages on the
    /// scene object; the layers above extend them and call the base first.
    /// </summary>
    public class Engine : BaseBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnApplicationQuit()
        {
        }
    }
}

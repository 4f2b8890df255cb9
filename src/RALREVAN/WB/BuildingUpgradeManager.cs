/*
 * Singleton component that decides whether a building shows its upgrade bubble: it does when the
 * building reports a non-null upgrade resource requirement. Subclasses may override that test.
 */
namespace RALREVAN.WB {
public class BuildingUpgradeManager : GameComponent
{
    private static BuildingUpgradeManager s_instance = null;

    public static BuildingUpgradeManager Get => s_instance;

    public BuildingUpgradeManager() {
        s_instance = this;
    }

    ~BuildingUpgradeManager() {
        if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    public void Shutdown() {
    }

    public virtual bool ShouldShowBuildingUpgradeBubble(BuildingObject pBuilding) => pBuilding.GetResourceRequirementForUpgrade() != null;
}
}

/*
 * Person kinds, implicitly numbered from Pedestrian at 0 to Partygoer at 6.
 */
namespace Game
{
    public enum PersonType
    {
        Pedestrian,
        Interactive,
        NPCPerson,
        StarterPerson,
        Resident,
        JailbirdJake,
        Partygoer,
    }
}

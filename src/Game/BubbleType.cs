/*
 * Bubble kinds numbered 0xB through 0x11 explicitly; COUNT, 0x12, sits one past the last.
 */
namespace Game
{
    public enum BubbleType
    {
        Building_DownArrow = 0xB,
        Person_DownArrow = 0xC,
        Ship_HelpFlag = 0xD,
        StarterPerson_Award = 0xE,
        PartyIcon = 0xF,
        PartyFavor = 0x10,
        RailroadTrainCollectible = 0x11,
        COUNT = 0x12,
    }
}

/// <summary>
/// One entry of a reward box's contents: an amount of money, or copies of a sailor.
/// </summary>
public class ItemSlotValue
{
    public EItemBoxSlotType itemType;
    public EMonenyType moneyType;
    public long moneyAmount;
    public MySailorInventory sailorData;
    public int sailorGetCount;
}

/// <summary>
/// The stat row of one ship type at one level, gathered from whichever sheet that type uses.
/// Fields the sheet does not have keep their defaults.
/// </summary>
public class SheetData
{
    public int attack;
    public int health;
    public int level;
    public float fireCoolTime;
    public int enemyHealth;
    public int enemyAttack;
}

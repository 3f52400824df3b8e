/*
 * Six equality comparers, one for each of six game enums, built the same way: two values match
 * exactly when their int casts match, and each value's hash is that same int.
 */
using System.Collections.Generic;

/// <summary>
/// Enum keys are compared by their int value, so dictionaries keyed by these enums skip the
/// default equality path.
/// </summary>
public class EShipSubComparer : IEqualityComparer<EShipSub>
{
    public bool Equals(EShipSub a, EShipSub b)
    {
        return (int)a == (int)b;
    }

    public int GetHashCode(EShipSub a)
    {
        // The hash is the value itself, so values equal under Equals always share a hash;
        // EShipSub.LEVEL_03 hashes to 3.
        return (int)a;
    }
}

public class EShipMainComparer : IEqualityComparer<EShipMain>
{
    public bool Equals(EShipMain a, EShipMain b)
    {
        return (int)a == (int)b;
    }

    public int GetHashCode(EShipMain a)
    {
        return (int)a;
    }
}

public class EShipTypeComparer : IEqualityComparer<EShipType>
{
    public bool Equals(EShipType a, EShipType b)
    {
        return (int)a == (int)b;
    }

    public int GetHashCode(EShipType a)
    {
        return (int)a;
    }
}

public class ESailorComparer : IEqualityComparer<ESailor>
{
    public bool Equals(ESailor a, ESailor b)
    {
        return (int)a == (int)b;
    }

    public int GetHashCode(ESailor a)
    {
        // Every distinct value gets its own hash here too: ESailor.COUNT hashes to 33 and END to
        // 34.
        return (int)a;
    }
}

public class EEnvironmentComparer : IEqualityComparer<EEnvironment>
{
    public bool Equals(EEnvironment a, EEnvironment b)
    {
        return (int)a == (int)b;
    }

    public int GetHashCode(EEnvironment a)
    {
        return (int)a;
    }
}

public class EBossComparer : IEqualityComparer<EBoss>
{
    public bool Equals(EBoss a, EBoss b)
    {
        return (int)a == (int)b;
    }

    public int GetHashCode(EBoss a)
    {
        // EBoss.Kraken, whose value is 0, hashes to 0.
        return (int)a;
    }
}

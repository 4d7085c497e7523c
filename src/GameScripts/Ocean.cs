using System.Collections.Generic;

/// <summary>
/// One connected body of water: the water provinces that reach each other.
/// </summary>
public class Ocean
{
    public HashSet<Province> Provinces = new HashSet<Province>();
}

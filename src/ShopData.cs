/*
 * Serializable shop items with a price, a price type and an opened flag, plus a wrapper holding an
 * array of them.
 */
using System;
public enum PriceType { Coin, Diamond, Ads, Task };

[Serializable]
public class BoughtObj
{
    public int index;
    public string name;
    public string description;
    public int price;
    public PriceType priceType;
    public bool opened;
}

[Serializable]
public class BoughtObjList
{
    public BoughtObj[] data;
}

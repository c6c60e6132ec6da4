/*
 * Plain serializable record pairing an integer experience value with a purchase-availability flag;
 * Unity can serialize its public fields.
 */
using UnityEngine;
using System;

[System.Serializable]
public class BikeInfo
{
    public int experience;
    public bool canPurchase;
}

/*
 * Plain serializable record whose only field is a purchase-availability flag; Unity can serialize
 * it.
 */
using UnityEngine;
using System;

[System.Serializable]
public class LevelInfo
{
    public bool canPurchase;
}

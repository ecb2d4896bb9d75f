/*
 * Serializable record pairing an upgrade name with its UpgradeType.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;

[Serializable]
public class UpgradeData
{
    public string UpgradeName;
    public UpgradeType upgradeType;
}

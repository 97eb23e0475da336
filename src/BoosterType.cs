/// <summary>
/// What BoosterManager.WhatItIs finds a booster name to be: used during a run by the player
/// (Active), chosen before a run (Passive), or not a booster (None).
/// </summary>
public enum BoosterType
{
    None,
    Active,
    Passive
}

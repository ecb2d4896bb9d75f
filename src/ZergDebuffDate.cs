/*
 * One Zerg debuff entry: which global debuff, the wave level it fires on, and its duration.
 */
using System;

[Serializable]
public class ZergDebuffDate
{
    public ZergGlobalDebuffType debuffType;
    public int level = 1;
    public int duration = 100;
}

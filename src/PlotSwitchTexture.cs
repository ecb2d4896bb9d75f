/*
 * Holds two textures and a numeric id as inspector data.
 */
using I2.Loc;
using UnityEngine;


public class PlotSwitchTexture : MonoBehaviour
{
    public Texture textIn;
    public Texture textTo;
    public int id= 40728;
}

/*
 * Asset holding Gatling tower references: bullet-case and explosion prefabs, avatar, attack
 * trigger name and look point.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Datas/TowerData/GatlingData")]
public class GatlingData : ModelData
{
    public GameObject originBulletCaseLeft, originBulletCaseRight;
    public Avatar MyAvatar;
    public GameObject[] originExplosion;
    public string AttackTrigger;
    public Transform LookPoint;
}

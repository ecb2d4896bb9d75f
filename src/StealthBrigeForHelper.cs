/*
 * Switches a bridge between a blocked state and an open state. When blocked, the two door objects
 * are scaled up and the meshes use this bridge's own copy of the stealth material, whose
 * "_Stealth" float keeps swinging. When open, the doors are shrunk and the meshes use the normal
 * material. Awake makes the material copy, and Start applies it and calls Block. Block grows the
 * doors, swaps the material in, tweens "_Stealth" to minIdle and then starts the idle loop.
 * UnBlock kills that loop, tweens "_Stealth" to 0.6, then restores the normal material and shrinks
 * the doors.
 */
using UnityEngine;
using DG.Tweening;

public class StealthBrigeForHelper : MonoBehaviour
{
    [SerializeField] Material StealthMaterial;
    [SerializeField] Material NormalMaterial;
    [SerializeField] MeshRenderer[] myMeshesRenderers;
    [SerializeField] GameObject door1;
    [SerializeField] GameObject door2;

    Coroutine idle;

    float timeToIdle = 5;
    float timeToShow = 2;
    float minIdle = 0.7f;
    float maxIdle = 0.66f;

    /// <summary>
    /// Holds only the current idle-loop tween; the show tweens in Block and UnBlock are not stored
    /// here, so StopChange cannot kill them.
    /// </summary>
    Tweener StealthChange;

    Material matStealth;

    public void UnBlock() {
        // The idle loop is killed first so it cannot keep tweening "_Stealth" against the 0.6
        // tween below; SetUpdate(true) lets these tweens run regardless of Time.timeScale.
        StopChange();
        matStealth.DOFloat(0.6f, "_Stealth", timeToShow).SetUpdate(true).OnComplete(() => {
            foreach (MeshRenderer item in myMeshesRenderers) {
                item.sharedMaterial = NormalMaterial;
            }
            door1.transform.DOScaleY(0.1f, 1f).SetUpdate(true);
            door2.transform.DOScaleY(0.1f, 1f).SetUpdate(true);
        });
    }

    public void Block() {
        door1.transform.DOScaleY(1.5f, 1f).SetUpdate(true);
        // Only door2's tween carries the callback; both doors take the same 1 second, so the
        // material swap happens once both have finished growing.
        door2.transform.DOScaleY(1.5f, 1f).SetUpdate(true).OnComplete(() => {
            foreach (MeshRenderer item in myMeshesRenderers) {
                item.sharedMaterial = matStealth;
            }
            matStealth.DOFloat(minIdle, "_Stealth", timeToShow).SetUpdate(true).OnComplete(() =>
            {
                ChangeStealthIdleValue(maxIdle);
            });
        });
    }

    private void Awake() {
        // A per-instance copy, so tweening "_Stealth" changes only this bridge and not the shared
        // material asset.
        matStealth = Instantiate(StealthMaterial);
        matStealth.EnableKeyword("_Stealth");
    }

    void Start()
    {
        foreach (MeshRenderer item in myMeshesRenderers) {
            item.sharedMaterial = matStealth;
        }
        Block();
    }

    void StopChange() {
        if (StealthChange != null) {
            StealthChange.Kill();
            StealthChange = null;
        }
    }

    void ChangeStealthIdleValue(float value) {
        // Ping-pongs the value: it tweens to 0.66 over timeToIdle (5 s), then calls itself with
        // 0.7, then 0.66 again, and so on; each call replaces StealthChange so StopChange always
        // reaches the live tween.
        StealthChange = matStealth.DOFloat(value, "_Stealth", timeToIdle).SetUpdate(true).OnComplete(() => {
            ChangeStealthIdleValue(value == maxIdle ? minIdle : maxIdle);
        });
    }
}

/*
 * Pulses a light's intensity back and forth between min and max forever. Start finds the light and
 * picks the first direction, and each finished tween flips the direction and starts the next one.
 */
using DG.Tweening;
using UnityEngine;

public class LightIntensivity : MonoBehaviour
{
    [SerializeField] private Light light;
    [SerializeField] private float min;
    [SerializeField] private float max;

    [SerializeField] private float time;

    private DG.Tweening.Tweener tweener;
    private bool toLow;
   

    private void Start()
    {
        if(light == null)
        {
            light = GetComponent<Light>();
        }

        // A light starting above min first dims toward min; otherwise it brightens toward max.
        toLow = light.intensity > min;
       
        TweenLight();
    }

    private void TweenLight()
    {
        // SetUpdate(true) runs the tween independently of Unity's time scale, so the pulse
        // continues while the game is paused.
        tweener = DOTween.To(() => light.intensity, x => light.intensity = x, toLow ? min : max, time)
            .SetUpdate(true)
            .OnComplete(delegate () { toLow = !toLow; TweenLight(); });
    }

    private void OnDestroy()
    {
        // Killing the tween on destroy stops the self-restarting chain from touching a destroyed
        // light.
        tweener?.Kill();
    }
}

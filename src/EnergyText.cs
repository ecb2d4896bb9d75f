/*
 * Floating label that shows a signed value above a world position. It colours the sprite and text,
 * places them three units above the given position and fades them in and back out over two
 * half-second tweens, then deactivates itself. During the fade-in it also drifts three units along
 * local Z.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class EnergyText : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer sprite;
    [SerializeField]
    private TextMesh text;

    private const float timeToOneAction = 0.5f;

    private float MyAlpha
    {
        get
        {
            return sprite.color.a;
        }

        set
        {
            Color t = new Color(sprite.color.r, sprite.color.g, sprite.color.b, value);
            sprite.color = t;
            text.color = t;
        }
    }

    public void Init(Vector3 startPosition, float value, bool changeColor = false)
    {
        // Only positive values get a leading plus. Zero gets no sign, and a negative number
        // already prints its own minus.
        text.text = (value > 0 ? "+" : string.Empty) + value.ToString();
        if (changeColor)
        {
            Color t = value > 0 ? Color.green : Color.red;
            sprite.color = t;
            text.color = t;
        }
        else
        {
            Color t = new Color(5f / 255f, 206f / 255f, 245f / 255f);
            sprite.color = t;
            text.color = t;
        }       
        // Starting at zero makes the fade-in begin invisible. The setter keeps the sprite's RGB
        // and writes the same colour to both the sprite and the text.
        MyAlpha = 0;
        startPosition.y += 3;
        transform.position = startPosition;
        gameObject.SetActive(true);
        DOTween.To(() => this.MyAlpha, x => MyAlpha = x, 1f, timeToOneAction).OnComplete(() =>
        {
            DOTween.To(() => this.MyAlpha, x => MyAlpha = x, 0f, timeToOneAction).OnComplete(() =>
            {
                gameObject.SetActive(false);
            });
        });
        transform.DOLocalMoveZ(transform.localPosition.z - 3f, timeToOneAction).SetEase(Ease.Linear);        
    }
}

using UnityEngine;

/// <summary>
/// A pooled line of the module interaction window; IsFree marks it as ready for reuse.
/// </summary>
public class ModuleIteractionLabelData : MonoBehaviour
{
    [SerializeField] private UILabel label;

    public bool IsFree = true;

    public void Init(string data)
    {
        label.text = data;
        IsFree = false;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}

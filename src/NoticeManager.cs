/*
 * Switches off all five notice markers when the scene starts. No code in this class turns them on
 * again.
 */
using UnityEngine;

public class NoticeManager : MonoBehaviour
{
    [SerializeField] private GameObject shopNotice;
    [SerializeField] private GameObject skillNotice;
    [SerializeField] private GameObject workshopNotice;
    [SerializeField] private GameObject laboratoryNotice;
    [SerializeField] private GameObject chestNotice;

    void Start()
    {
        shopNotice.SetActive(false);
        skillNotice.SetActive(false);
        workshopNotice.SetActive(false);
        laboratoryNotice.SetActive(false);
        chestNotice.SetActive(false);
    }
}

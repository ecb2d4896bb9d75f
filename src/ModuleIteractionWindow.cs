/*
 * A popup panel that opens on the "show_iteraction_module_window" message and describes one
 * module. It shows the module's localized title and description, a row of module and mirror icons,
 * and one stat label per distinct line of the module text. ShowModsWindow splits the text on
 * newlines. The first entry is the module key, used for localization and as the icon sprite name.
 * The remaining entries become stat labels. Label objects are pooled in list: each show hides them
 * and marks them free, and GetFreeModStats hands one out for each stat line.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;


public class ModuleIteractionWindow : PanelView
{
    [SerializeField] private UILabel tittleLabel;

    [SerializeField] private GameObject statsPrefab;

    [SerializeField] private UIGrid grid;
    /// <summary>
    /// Icon slots: the first count slots get the module sprite, the next mirrorCount slots get
    /// "Mirror", and the rest stay hidden.
    /// </summary>
    [SerializeField] private List<UISprite> mods = new List<UISprite>();
    [SerializeField] private List<ModuleIteractionLabelData> list = new List<ModuleIteractionLabelData>();
    public string testString = "AOEBurn\nCreationChance: 0, 03\nDuration: 15\nDamagePercentage: 1:0, 3 | DamageHeatUp:0, 5 | DamageUp:1 | AOEBurn\nPoolAOE: 3";

    private List<string> save = new List<string>();
    void Awake()
    {
        Messenger<string, int, int>.AddListener("show_iteraction_module_window", ShowModsWindow);
    }
    private void OnDestroy()
    {
        Messenger<string, int, int>.RemoveListener("show_iteraction_module_window", ShowModsWindow); 
    }

    public void CloseButtonClick()
    {
        Hide();
    }

    /// <summary>
    /// Hides the window at start; the listener added in Awake keeps working, so a later message can
    /// still open it.
    /// </summary>
    void Start ()
    {
        Hide();
    }

    void ShowModsWindow(string modData, int count = 1, int mirrorCount = 0)
    {
        gameObject.SetActive(true);

        foreach (var mod in mods)
        {
            mod.gameObject.SetActive(false);
        }

        // RemoveEmptyEntries drops blank lines, so a trailing newline adds no empty stat label; if
        // nothing is left, the window closes again.
        string[] mas = modData.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);

        if (mas.Length == 0)
        {
            Hide();
            return;
        }
        tittleLabel.text = ScriptLocalization.Get($"modules/module_title_{mas[0]}")+ "\n" +ScriptLocalization.Get($"modules/module_description_{mas[0]}");

        // i ends as the number of module icons shown, so mirrors fill the slots after them; e.g.
        // count 2, mirrorCount 2, 5 slots gives module icons in slots 0–1 and mirrors in 2–3, and
        // count 0 leaves i at 0.
        int i = 0;
        for (int j = 0; j < Mathf.Min(mods.Count, count); j++)
        {
            mods[j].spriteName = mas[0];
            mods[j].gameObject.SetActive(true);
            i = j + 1;
        }

        for (int j = i; j < Mathf.Min(mods.Count, mirrorCount + i); j++)
        {
            mods[j].spriteName = "Mirror";
            mods[j].gameObject.SetActive(true);
        }
        foreach (var labelData in list)
        {
            labelData.Hide();
            labelData.IsFree = true;
        }
        // save records stat lines already placed in this show, so a repeated line produces a
        // single label.
        save.Clear();
        for (int j = 1; j < mas.Length; j++)
        {

            if (save.Contains(mas[j]) == true)
            {
                continue;
            }

            save.Add(mas[j]);
            GetFreeModStats().Init(mas[j]);

        }

        // Lays out the grid once all labels are initialized.
        grid.Reposition();
    }

    /// <summary>
    /// Returns the first label still flagged free, or instantiates statsPrefab under the grid, adds
    /// it to the pool and returns it.
    /// </summary>
    ModuleIteractionLabelData GetFreeModStats()
    {
        foreach (var data in list)
        {
            if (data.IsFree)
            {
                return data;
            }
        }

        var go = NGUITools.AddChild(grid.gameObject, statsPrefab);

        var gd= go.GetComponent<ModuleIteractionLabelData>();

        list.Add(gd);

        return gd;
    }
    public override void Hide()
    {
        gameObject.SetActive(false);
    }

    public override void Show()
    {
        gameObject.SetActive(true);
    }
}

using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ToolTests
{
    /// <summary>
    /// J23: the map laid out in the editor scene, saved by MapHolder into the first level's LevelData, is built back
    /// by the battle's loader with the same objects, paths, extra paths and plots.
    /// </summary>
    [Fact]
    public void EditedLevelIsBuiltBackByTheLoader()
    {
        TestKit.Start();
        SceneManager.LoadScene(ToolScenes.EditorScene);
        Engine.Frame();
        var finder = Object.FindObjectOfType<FindPrefabRoot>();
        finder.GetAllObject();
        Object.FindObjectOfType<MapHolder>().SaveToLevelObject();
        var edited = Layout(finder.WhenceMap.transform, finder.WhencePath.transform, finder.DopPathTarget.transform, finder.WhenseDropZones.transform);

        SceneManager.LoadScene(Mission.BattleSceneNameTerran);
        Engine.Frame();
        Transform map = GameObject.Find("MapCreator").transform;
        Assert.Equal(edited, Layout(map.GetChild(0), map.GetChild(1), map.GetChild(2), Object.FindObjectOfType<DropZonesController>().transform));
    }

    /// <summary>Map objects by prefab name, place and scale; path points; the extra path graph; plots with ids and lock points.</summary>
    static List<string> Layout(Transform map, Transform paths, Transform dopPaths, Transform plots)
    {
        string Prefab(Transform t) => t.name.Split(" (")[0] + t.position;
        return Enumerable.Range(0, map.childCount).Select(i => Prefab(map.GetChild(i)) + map.GetChild(i).localScale)
            .Concat(paths.GetComponentsInChildren<MyPath>().SelectMany(p => p.BasePath.Concat(p.ExitPath)).Select(Prefab))
            .Concat(dopPaths.GetComponentsInChildren<PathPoint>().Select(p => p.name + p.Type + p.transform.position + string.Join(",", p.listMovePoints.Select(x => x.name))))
            .Concat(plots.GetComponentsInChildren<DropArea>().Select(d => d.name + d.id + d.transform.position + d.lockPathPoint?.name))
            .OrderBy(x => x).ToList();
    }
}

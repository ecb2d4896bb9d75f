// Stand-in for the outside lighting-scenario asset that level records link to; no lighting is baked here.
using UnityEngine;

public class LightingScenario : ScriptableObject
{
}

using System.Reflection;
using UnityEngine;
using UnityEngine.AI;

/// <summary>Scenes for the tools: the AI player and balancer, the level editor, the test and trailer scripts.</summary>
public static class ToolScenes
{
    public const string ScriptsScene = "ToolScripts";

    public static void Register()
    {
        Engine.AddScene(ScriptsScene, 10, BuildScripts);
    }

    /// <summary>The trailer, test and debug scripts, each on the objects it works with.</summary>
    static void BuildScripts()
    {
        Transform root = new GameObject(ScriptsScene).transform;

        // Trailer: P moves the zerg spawner, fades the stealth material in and starts the robots.
        var trailer = Add<FinalTrailerScene>("Trailer", root);
        var zerg = Add<Animation>("ZergSpawner", trailer.transform);
        zerg.AddClip(new AnimationClip(), "SpawnerMove_loop");
        zerg.AddClip(new AnimationClip(), "SpawnerIdle");
        Set(trailer, "zergAnim", zerg);
        Set(trailer, "zergTransform", zerg.transform);
        Set(trailer, "centerAnimator", new[] { Add<Animator>("RobotCenter", trailer.transform) });
        Set(trailer, "renderers", new Renderer[] { Add<MeshRenderer>("StealthBody", trailer.transform) });
        Set(trailer, "stelsMaterial", new Material(Shader.Find("Stealth")) { name = "Stealth" });
        Set(trailer, "normMaterial", new Material(Shader.Find("Standard")) { name = "Normal" });

        // Tower range test: a test unit walks back and forth through a tower's view; the tower notes the times.
        var basis = ScriptableObject.CreateInstance<Basis>();
        basis.name = basis.Name = "Blaster";
        basis.BaseRange = 2;
        basis.BaseRangeInc = new float[] { 1, 1, 1, 1, 1, 1, 1 };
        var relay = Add<ViewRelayForTestTower>("TowerView", root);
        relay.MyBasis = basis;
        Add<TestTower>("TestTower", root).Relays = new[] { relay };
        var walker = Add<TestNavigationCharacter>("TestUnit", root);
        walker.start = new GameObject("Start").transform;
        walker.start.SetParent(root, false);
        walker.start.position = walker.transform.position = new Vector3(-10, 0, 0);
        walker.end = new GameObject("End").transform;
        walker.end.SetParent(root, false);
        walker.end.position = new Vector3(10, 0, 0);
        walker.agent = walker.gameObject.AddComponent<NavMeshAgent>();
        walker.gameObject.AddComponent<SphereCollider>();
        walker.gameObject.AddComponent<BasicTarget>().EnabledToAttack = true;
        var sampler = walker.gameObject.AddComponent<UnitForTesting>();
        sampler.precision = 0.5f;
        sampler.Speed = 1;

        // First-person test rig and debug overlays.
        var look = Add<PlayerLookTestScript>("PlayerLook", root);
        look.speed = 2;
        look.gameObject.AddComponent<MouseLook>();
        look.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        Add<CharacterMotor>("FPSPlayer", root).gameObject.AddComponent<FPSInputController>();
        Add<FPSDisplay>("FPSDisplay", root);
        Add<LagCreator>("LagCreator", root).Work = true;
        var presenter = Add<TDTestPresenter>("TDTest", root);
        Set(presenter, "labelHp", Add<UILabel>("HpLabel", presenter.transform));
        Set(presenter, "watcher", Add<Watcher>("Watcher", presenter.transform));

        // A missile flies into a robot: the hit splashes and damages the robot, which falls apart.
        var robot = Add<DestroyRobot>("Robot", root);
        robot.transform.position = new Vector3(20, 0, 10);
        robot.MaxPlayerhitpoints = 20;
        robot.therobot = robot.gameObject;
        robot.charcont = robot.gameObject.AddComponent<CharacterController>();
        robot.animator = Add<Animator>("RobotModel", robot.transform).gameObject;
        for (int i = 0; i < 2; i++)
        {
            var part = Add<Rigidbody>("Part" + i, robot.animator.transform);
            part.gameObject.AddComponent<BoxCollider>();
        }
        robot.explosion = Inactive("Explosion", robot.transform);
        robot.smokecolumn = Inactive("SmokeColumn", robot.transform);
        robot.explode = robot.gameObject.AddComponent<AudioSource>();
        var missile = Add<COLLISIONDETECT>("Missile", root);
        missile.transform.position = new Vector3(10, 0, 10);
        missile.gameObject.AddComponent<SphereCollider>();
        missile.gameObject.AddComponent<Rigidbody>().velocity = new Vector3(10, 0, 0);
        missile.Missile = missile.gameObject;
        missile.bulletDamage = 25;
        missile.splash = Inactive("Splash", missile.transform);
        missile.hitsplash = missile.splash.AddComponent<ParticleSystem>();
        var fade = missile.splash.AddComponent<DESTROYObject>();
        fade.seconds = 1;
        fade.enabled = false;
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    static GameObject Inactive(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(false);
        return go;
    }

    /// <summary>What the inspector set on a serialized private field.</summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
}

using System.Collections.Generic;
using DorsaVel;
using Host;
using UnityEngine;
using Xunit;

// The game keeps static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a fresh player on a 1080x1920 phone with the Host's prefabs, the default
/// operator and empty icon and effect pools, and collects the errors that are logged.
/// </summary>
public abstract class PlayerTest
{
    protected readonly List<string> Errors = new List<string>();

    protected PlayerTest()
    {
        HostLoop.Reset();
        Screen.SetResolution(1080, 1920, true);
        Prefabs.RegisterAll();
        DorsaVelManager.Operator = new DorsaVelDefaultOperator();
        ImagePool.Clean();
        ActorPool.Clean();
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Error) Errors.Add(text); };
    }

    protected static void Frames(int count, float deltaTime = 1f / 60f)
    {
        for (int i = 0; i < count; i++) HostLoop.RunFrame(deltaTime);
    }
}

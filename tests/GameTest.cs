using System;
using System.IO;
using System.Reflection.Emit;
using UnityEngine;
using Xunit;

// The engine's state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test has its own save folder and begins with a new start of the player.
public abstract class GameTest : IDisposable
{
	protected readonly string saveDir = Path.Combine(Path.GetTempPath(), "moedance-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", saveDir);
		Restart();
	}

	// As when the process starts anew: the engine and the game's static state are new; the save stays.
	protected static void Restart()
	{
		Engine.Reset();
		RunStaticConstructor(typeof(DB));
		RunStaticConstructor(typeof(GUIWindow));
		Anim.IK.miku = false;
	}

	// Reflection runs a type initializer only once; a call emitted in IL runs it again.
	static void RunStaticConstructor(Type type)
	{
		DynamicMethod method = new DynamicMethod("Restart" + type.Name, null, Type.EmptyTypes, type.Module, true);
		ILGenerator il = method.GetILGenerator();
		il.Emit(OpCodes.Call, type.TypeInitializer);
		il.Emit(OpCodes.Ret);
		method.Invoke(null, null);
	}

	// The scene the game ships: a main camera with Game, stepped until Manami has started.
	protected static Game StartGame()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>();
		Game game = camera.AddComponent<Game>();
		Engine.Step(2);
		return game;
	}

	protected static string Log(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try {
			action();
		} finally {
			Console.SetOut(console);
		}
		return log.ToString();
	}

	public void Dispose()
	{
		if (Directory.Exists(saveDir)) {
			Directory.Delete(saveDir, true);
		}
	}
}

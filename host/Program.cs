// The one short example that does Unity's part: it sets the data folder and the scene list (the build settings),
// creates the boot scene's object as the boot scene holds it, runs the frame loop for a while, prints the log, and ends.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

string data = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "trollskogen-data");
Directory.CreateDirectory(data);

// Build settings: boot, loading screen, the game scenes (checkpoint id / 10 + 2), the splash screens (id / 10 + 12).
string[] scenes = new string[21];
scenes[0] = "Boot";
scenes[1] = "LoadingScreen";
for (int i = 0; i < 10; i++) scenes[2 + i] = "Stage" + i;
for (int i = 0; i < 9; i++) scenes[12 + i] = "Splash" + i;
FrameLoop.Reset(data, scenes);

// The boot scene's one object. Scene content is not stored anywhere, so the run ends in the (empty) loading scene.
GameObject boot = new GameObject("Boot");
boot.SetActive(false);
boot.AddComponent<StartGameInBootScene>().thisIsBootScene = true;
boot.SetActive(true);

FrameLoop.Run(2f);

foreach (string line in FrameLoop.log) Console.WriteLine(line);
Console.WriteLine("Active scene: " + SceneManager.GetActiveScene().name + " (" + SceneManager.GetActiveScene().buildIndex + ")");

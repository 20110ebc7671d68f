// The start: builds the scene, runs the loading screen, then reads typed lines (see README) until quit or the end of input,
// when the game gets the engine's quit message.
using System;

GameScene.Start();
Commands.Show();
string line;
while ((line = Console.ReadLine()) != null && Commands.Run(line)) { }
UnityEngine.Engine.Quit();

// The start: builds the scene, runs the loading screen, then reads typed lines (see README) until quit or the end of input.
using System;

GameScene.Start();
Commands.Show();
string line;
while ((line = Console.ReadLine()) != null && Commands.Run(line)) { }

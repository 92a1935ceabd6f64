using System;

// Builds the scene and runs the commands typed on standard input, one a line, until its end.
var scene = new Scene();
string line;
while ((line = Console.ReadLine()) != null)
    scene.Run(line);

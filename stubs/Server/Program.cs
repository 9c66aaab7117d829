// Stand-in for the game server, on 127.0.0.1.
Console.WriteLine("server");

// The Player's entry point: `dotnet run --project stubs/Player [--scene NAME]` loads the scene (SplashScene by
// default) and runs the commands read from standard input, one a line, printing what each prints. It ends at
// `quit`, when a script calls Application.Quit, or when the input ends.
using System;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = Scenes.FirstScene;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--scene" && i + 1 < args.Length)
                {
                    scene = args[++i];
                }
                else
                {
                    Console.Error.WriteLine("usage: Player [--scene NAME]");
                    return 2;
                }
            }

            PlayerSession session = new PlayerSession();
            try
            {
                session.Start(scene);
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }

            string line;
            while (!session.Quit && (line = Console.ReadLine()) != null)
            {
                string output = session.Run(line);
                if (output.Length > 0)
                {
                    Console.WriteLine(output);
                }
            }
            return 0;
        }
    }
}

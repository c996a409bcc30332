using System;
using Tetris.Core;
using Tetris.UI;

/// <summary>
/// Entry point of the Tetris game application.
/// </summary>
class Program
{
    static void Main(string[] args)
    {
        try
        {
            // Check if self-test mode is activated: `--test`, `-t` or `--self-test`
            if (args.Length > 0 && (args[0] == "--test" || args[0] == "-t" || args[0] == "--self-test"))
            {
                // Run full self-test console suite, returning exit code
                int exitCode = TestRunner.RunAllTests();
                // Exits with the suite's result code, so the game window is never created in test
                // mode.
                Environment.Exit(exitCode);
            }

            // Standard game execution
            Console.WriteLine("========================================");
            Console.WriteLine("             TETRIS NEO                 ");
            Console.WriteLine("    High-Performance Arcade Edition     ");
            Console.WriteLine("========================================");

            // Disposed when Run returns or throws, before the catch below reports the error.
            using var game = new Game();
            game.Run();
        }
        catch (Exception ex)
        {
            // The error is reported here and the exit code is 1, so a crashed run does not report
            // success.
            Environment.ExitCode = 1;
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine($"\n[ERROR] Fatal exception in game execution: {ex.Message}");
            Console.WriteLine(ex.StackTrace);
            Console.ResetColor();
        }
    }
}

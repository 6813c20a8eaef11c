using System;
using System.Threading;
using Acr.UserDialogs;
using PlatformStandIn;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Host
{
    /// <summary>
    /// Runs the app as a phone would and writes its screens to standard output. The lines read from
    /// standard input are the user's touches: "tap TEXT", "type FIELD=TEXT", "pick FIELD=ITEM",
    /// "slide N=VALUE", "drag TEXT=DX,DY" (drags the view that shows TEXT by DX,DY times its size),
    /// "pull" (pull the list down to refresh it), "answer BUTTON" (the answer to the next dialog),
    /// "back", "home", "resume", "screen" and "quit".
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Phone.Start();
            Phone.MainLoop.Post(_ => Startup.Start(), null);
            new Thread(ReadTouches) { IsBackground = true }.Start();
            Phone.Run();
        }

        private static void ReadTouches()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ', 2);
                var argument = words.Length > 1 ? words[1] : string.Empty;
                Phone.MainLoop.Post(async _ =>
                {
                    try
                    {
                        switch (words[0])
                        {
                            case "tap": Phone.Tap(argument); break;
                            case "type": Phone.Type(Field(argument), Value(argument)); break;
                            case "pick": Phone.Pick(Field(argument), Value(argument)); break;
                            case "slide": Phone.Slide(Field(argument), Value(argument)); break;
                            case "drag": Phone.Drag(Field(argument), Value(argument)); break;
                            case "answer": DialogAnswers.Enqueue(argument); break;
                            case "pull": Phone.Pull(); break;
                            case "back": await Phone.BackAsync(); break;
                            case "home": Phone.Home(); break;
                            case "resume": Phone.Resume(); break;
                            case "screen": Console.WriteLine(Phone.ScreenText()); break;
                            case "quit": Phone.MainLoop.Quit(); break;
                        }
                    }
                    catch (InvalidOperationException e)
                    {
                        Console.WriteLine($"[touch] {e.Message}");
                    }
                }, null);
            }
        }

        private static string Field(string argument) => argument.Split('=')[0];

        private static string Value(string argument) => argument.Substring(argument.IndexOf('=') + 1);
    }
}

// Gamepad stand-in: two SDL virtual game controllers for a machine that has no gamepad. The game
// reads them as PlayerIndex.One and PlayerIndex.Two. It joins the unchanged game as a .NET startup
// hook (DOTNET_STARTUP_HOOKS) and presses the buttons that standard input names, a line each:
// "<pad> <button>", pad 1 or 2, button a, b, x, y, start or back. Tests call it directly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

internal class StartupHook
{
    public static void Initialize()
    {
        new Thread(() =>
        {
            GamePads.VirtualGamePads.Attach();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length != 2 || !int.TryParse(words[0], out int pad) || !GamePads.VirtualGamePads.Tap(pad, words[1]))
                    Console.Error.WriteLine("gamepad stand-in: skipped \"" + line + "\"; a line is <pad 1 or 2> <a, b, x, y, start or back>");
            }
        }) { IsBackground = true }.Start();
    }
}

namespace GamePads
{
    public static class VirtualGamePads
    {
        // SDL's game controller button numbers.
        static readonly Dictionary<string, int> Buttons = new Dictionary<string, int>
        {
            { "a", 0 }, { "b", 1 }, { "x", 2 }, { "y", 3 }, { "back", 4 }, { "start", 6 }
        };

        // How long Tap holds a button, and then waits released: many frames even on a loaded machine.
        public static readonly int HoldMilliseconds = 250;

        static readonly IntPtr[] pads = new IntPtr[2];

        static VirtualGamePads()
        {
            // Call the same libSDL2 that the game loaded.
            NativeLibrary.SetDllImportResolver(typeof(VirtualGamePads).Assembly, (name, assembly, path) => NativeLibrary.Load(LoadedSdl()));
        }

        static string LoadedSdl()
        {
            return File.ReadLines("/proc/self/maps").Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries).Last())
                .FirstOrDefault(p => Path.GetFileName(p).StartsWith("libSDL2"));
        }

        /// <summary>
        /// Waits until the game has started SDL's game controllers, then attaches pad 1 and pad 2.
        /// </summary>
        public static void Attach()
        {
            while (LoadedSdl() == null || SDL_WasInit(0x2000) == 0)
                Thread.Sleep(50);
            for (int i = 0; i < pads.Length; i++)
                pads[i] = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
        }

        public static bool Press(int pad, string button) { return Set(pad, button, 1); }

        public static bool Release(int pad, string button) { return Set(pad, button, 0); }

        /// <summary>
        /// Presses, holds and releases a button, so that the game sees exactly one press.
        /// </summary>
        public static bool Tap(int pad, string button)
        {
            if (!Press(pad, button))
                return false;
            Thread.Sleep(HoldMilliseconds);
            Release(pad, button);
            Thread.Sleep(HoldMilliseconds);
            return true;
        }

        static bool Set(int pad, string button, byte value)
        {
            return pad >= 1 && pad <= pads.Length && Buttons.TryGetValue(button, out int number)
                && SDL_JoystickSetVirtualButton(pads[pad - 1], number, value) == 0;
        }

        [DllImport("SDL2")] static extern uint SDL_WasInit(uint flags);
        [DllImport("SDL2")] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport("SDL2")] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport("SDL2")] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
    }
}

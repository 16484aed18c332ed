// Stand-in for the four Xbox gamepads the game reads, for machines that have none. It attaches
// four SDL virtual game controllers in the same libSDL2 that MonoGame loads, so MonoGame sees pads
// One to Four, and sets their buttons and axes from commands "<pad 1-4> <control> [value]":
// buttons a b x y back start lb rb ls rs up down left right (1 down, 0 up, no value: a press of
// about 100 ms) and axes lx ly rx ry lt rt (-1..1 for sticks, 0..1 for triggers; stick y positive
// is up, as XNA reads it). Run as a startup hook (DOTNET_STARTUP_HOOKS) it reads the commands from
// standard input; tests call Attach and Command themselves.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

internal class StartupHook
{
    public static void Initialize()
    {
        // Before the game starts SDL, so the pads are there when its window opens.
        VirtualGamePad.InitJoysticks();
        VirtualGamePad.Attach();
        new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                try { VirtualGamePad.Command(line); }
                catch (ArgumentException e) { Console.Error.WriteLine(e.Message); }
            }
        }) { IsBackground = true }.Start();
    }
}

public static class VirtualGamePad
{
    private const string Library = "SDL2";
    private const uint InitJoystick = 0x200, InitGameController = 0x2000;
    private const int TypeGameController = 1;

    // In the order SDL maps a virtual controller's buttons and axes.
    private static readonly string[] Buttons = { "a", "b", "x", "y", "back", "guide", "start", "ls", "rs", "lb", "rb", "up", "down", "left", "right" };
    private static readonly string[] Axes = { "lx", "ly", "rx", "ry", "lt", "rt" };

    private static readonly IntPtr[] pads = new IntPtr[4];

    static VirtualGamePad()
    {
        NativeLibrary.SetDllImportResolver(typeof(VirtualGamePad).Assembly, (name, assembly, path) =>
        {
            if (name != Library)
                return IntPtr.Zero;
            // MonoGame's own copy where the app has one for this machine, else the system's.
            string rid = RuntimeInformation.ProcessArchitecture == Architecture.X64 ? "linux-x64" : "linux-arm64";
            string local = Path.Combine(AppContext.BaseDirectory, "runtimes", rid, "native", "libSDL2-2.0.so.0");
            return NativeLibrary.Load(File.Exists(local) ? local : "libSDL2-2.0.so.0");
        });
    }

    [DllImport(Library)] private static extern int SDL_InitSubSystem(uint flags);
    [DllImport(Library)] private static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
    [DllImport(Library)] private static extern IntPtr SDL_JoystickOpen(int deviceIndex);
    [DllImport(Library)] private static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
    [DllImport(Library)] private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
    [DllImport(Library)] private static extern IntPtr SDL_GetError();

    internal static void InitJoysticks()
    {
        if (SDL_InitSubSystem(InitJoystick | InitGameController) != 0)
            throw new InvalidOperationException(Marshal.PtrToStringUTF8(SDL_GetError()));
    }

    /// <summary>
    /// Attaches pads One to Four; SDL's joystick subsystem must be running.
    /// </summary>
    public static void Attach()
    {
        for (int i = 0; i < pads.Length; i++)
        {
            int device = SDL_JoystickAttachVirtual(TypeGameController, Axes.Length, Buttons.Length, 0);
            if (device < 0 || (pads[i] = SDL_JoystickOpen(device)) == IntPtr.Zero)
                throw new InvalidOperationException(Marshal.PtrToStringUTF8(SDL_GetError()));
        }
    }

    /// <summary>
    /// Applies one command, "&lt;pad 1-4&gt; &lt;control&gt; [value]".
    /// </summary>
    public static void Command(string line)
    {
        string[] words = line.Trim().ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int pad;
        float value = 1;
        if (words.Length < 2 || words.Length > 3 || !int.TryParse(words[0], out pad) || pad < 1 || pad > 4
            || (words.Length == 3 && !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out value)))
            throw new ArgumentException("Not a pad command: " + line);

        IntPtr joystick = pads[pad - 1];
        int button = Array.IndexOf(Buttons, words[1]);
        int axis = Array.IndexOf(Axes, words[1]);
        if (button >= 0)
        {
            SDL_JoystickSetVirtualButton(joystick, button, (byte)(value != 0 ? 1 : 0));
            if (words.Length == 2)
                Task.Delay(100).ContinueWith(_ => SDL_JoystickSetVirtualButton(joystick, button, 0));
        }
        else if (axis >= 0)
        {
            value = Math.Clamp(value, axis >= 4 ? 0 : -1, 1);
            // SDL's stick y grows downward.
            if (axis == 1 || axis == 3)
                value = -value;
            SDL_JoystickSetVirtualAxis(joystick, axis, (short)(value * short.MaxValue));
        }
        else
            throw new ArgumentException("Not a pad control: " + words[1]);
    }
}

// Stand-in for a Winkeyer (a CW keyer on a serial port; a device). It is the far end of a socat
// pty pair: it answers host open with a version byte and the echo test with the byte it got, and
// prints each command it decodes. Usage: Winkeyer <pty>
using System;
using System.IO;
using System.Text;

namespace Winkeyer
{
    static class Program
    {
        static FileStream port;
        static readonly byte[] buffer = new byte[64];
        static int length, position;
        static readonly StringBuilder text = new StringBuilder();

        static void Main(string[] args)
        {
            port = new FileStream(args[0], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 0);
            int b;
            while ((b = Next()) >= 0)
            {
                if (b >= 0x20)
                {
                    text.Append((char)b);
                    continue;
                }
                PrintText();
                switch (b)
                {
                    case 0x00:
                        Admin(Next());
                        break;
                    case 0x02:
                        Console.WriteLine("speed " + Next() + " wpm");
                        break;
                    case 0x13:
                        break;
                    default:
                        Console.WriteLine("command " + b);
                        break;
                }
            }
        }

        static void Admin(int command)
        {
            switch (command)
            {
                case 0x01:
                    Console.WriteLine("reset");
                    break;
                case 0x02:
                    Console.WriteLine("host open");
                    Answer(23);
                    break;
                case 0x03:
                    Console.WriteLine("host close");
                    break;
                case 0x04:
                    int echo = Next();
                    Console.WriteLine("echo test " + (char)echo);
                    Answer(echo);
                    break;
                case 0x0B:
                    Console.WriteLine("WK2 mode");
                    break;
                default:
                    Console.WriteLine("admin " + command);
                    break;
            }
        }

        static void Answer(int b)
        {
            port.WriteByte((byte)b);
            port.Flush();
        }

        // The next byte from the host; text is printed whenever the bytes that came run out.
        static int Next()
        {
            if (position == length)
            {
                PrintText();
                length = port.Read(buffer, 0, buffer.Length);
                position = 0;
                if (length <= 0)
                    return -1;
            }
            return buffer[position++];
        }

        static void PrintText()
        {
            if (text.Length == 0)
                return;
            Console.WriteLine("text \"" + text + "\"");
            text.Clear();
        }
    }
}

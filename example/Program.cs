using System;
using ZALRONEX.MPO;

namespace Example
{
    /// <summary>
    /// Connects to the instrument and sends each argument as a command, printing the reply and
    /// its fields.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            using (VMPO_SerialConnection connection = new VMPO_SerialConnection())
            {
                Console.WriteLine("connected: " + connection.IsConnected);
                if (!connection.IsConnected)
                    return;
                foreach (string command in args)
                {
                    connection.write(command);
                    string reply = connection.read();
                    Console.WriteLine(command + " -> " + reply);
                    Console.WriteLine("  fields: " + string.Join(" | ", Utils.parseFields(reply, new[] { "," })));
                }
            }
        }
    }
}

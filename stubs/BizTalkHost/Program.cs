// Stand-in for the BizTalk host: the command line that runs one send through the LDAP adapter.
using System;
using System.Collections.Generic;
using System.IO;
using IS.BizTalk.Adapters.LDAP;
using Microsoft.BizTalk.Adapter.Framework;

namespace BizTalkHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 4 || (args[3] != "one-way" && args[3] != "solicit-response"))
            {
                Console.Error.WriteLine("usage: BizTalkHost <handler.xml> <port.xml> <request.xml> one-way|solicit-response [Property=Value ...]");
                return 2;
            }

            Host host = new Host();
            string handlerConfig = File.ReadAllText(args[0]);
            try
            {
                handlerConfig = host.Validate(ConfigType.TransmitHandler, handlerConfig);
                Console.WriteLine("Handler config accepted.");
            }
            catch (Exception ex)
            {
                // BizTalk would not save a refused handler config; it is handed on as given so
                // that the adapter's own licence check can be seen at work.
                Console.WriteLine("Handler config refused: {0} ({1})", ex.Message, ex.GetType().Name);
            }
            string portConfig = host.Validate(ConfigType.TransmitLocation, File.ReadAllText(args[1]));
            Console.WriteLine("Send port config accepted.");

            Dictionary<string, string> contextProperties = new Dictionary<string, string>();
            for (int i = 4; i < args.Length; i++)
            {
                int equals = args[i].IndexOf('=');
                contextProperties[args[i].Substring(0, equals)] = args[i].Substring(equals + 1);
            }

            // BizTalk loads an adapter once per host instance and calls Terminate only when that
            // instance stops, while here the adapter is loaded for this one message and Send
            // terminates it right after the batch.
            LDAPAdapter adapter = host.Load(handlerConfig);
            Outcome outcome;
            using (Stream body = File.OpenRead(args[2]))
                outcome = host.Send(adapter, portConfig, body, args[3] == "solicit-response", contextProperties);

            if (outcome.Error != null)
            {
                Console.WriteLine("The adapter reported an error: {0}", outcome.Error.Message);
                for (Exception inner = outcome.Error.InnerException; inner != null; inner = inner.InnerException)
                    Console.WriteLine("  caused by {0}: {1}", inner.GetType().Name, inner.Message);
                return 1;
            }
            if (outcome.Response == null)
            {
                Console.WriteLine("Sent; no reply (one-way).");
                return 0;
            }
            using (StreamReader reader = new StreamReader(outcome.Response.BodyPart.Data))
                Console.WriteLine(reader.ReadToEnd());
            return 0;
        }
    }
}

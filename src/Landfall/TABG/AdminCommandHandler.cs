/*
 * Collects every method marked with AdminCommand in the executing assembly into a lookup keyed by
 * command name, which the admin UI turns into buttons. The scan runs in AdminCommandHandler's
 * constructor, so each new instance reflects over all types again.
 */
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using Landfall.TABG;
using Landfall.Network;
using System;

namespace Landfall.TABG
{
    /// <summary>
    /// Only methods can carry this attribute. Parameter describes an argument type for the command
    /// and may be null, as on StartGameCommand.Run.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class AdminCommand : System.Attribute
    {
        public string CommandName;
        public Type Parameter;

        public AdminCommand(string commandName, Type parameter)
        {
            CommandName = commandName;
            Parameter = parameter;
        }
    }

    public class AdminCommandHandler
    {
        private Dictionary<string, (AdminCommand, MethodInfo)> m_adminCommands = new Dictionary<string, (AdminCommand, MethodInfo)>();

        public AdminCommandHandler()
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            foreach (var type in asm.GetTypes())
            { 
                // GetMethods() with no arguments returns only public methods, both static and
                // instance. A non-public method with the attribute is never registered.
                foreach(var methodInfo in type.GetMethods())
                {
                    if(methodInfo.GetCustomAttribute<AdminCommand>() != null)
                    {
                        var att = methodInfo.GetCustomAttribute<AdminCommand>();
                        RegisterAdminCommand(att, methodInfo);
                    }
                }
            }
        }

        private void RegisterAdminCommand(AdminCommand adminCommand,MethodInfo methodInfo)
        {
            // Dictionary.Add throws if two methods use the same CommandName, which stops the
            // constructor scan.
            m_adminCommands.Add(adminCommand.CommandName, (adminCommand, methodInfo));
            LandLog.Log("Registering Admin Command: " + adminCommand.CommandName);
        }

        public AdminCommand[] GetAdminCommands()
        {
            // Returns only the attribute half of each entry. The MethodInfo stays in the
            // dictionary.
            return m_adminCommands.Values.Select(tuple => tuple.Item1).ToArray();
        }
    }
}

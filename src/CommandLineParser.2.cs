/*
 * Fills the public properties of a new T from command-line tokens, guided by the
 * CommandLineParameterAttribute on each property. Parse creates the object and, for each
 * attribute, appends a usage line and calls SetProperty. SetProperty scans the tokens for that
 * attribute's short or long name and writes the value, or DefaultValue when nothing usable is
 * found. Each consumed token goes into a list shared across these calls, and Parse then reports
 * tokens missing from it as NotRecognized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.ComponentModel;
using System.Collections;
using Siemens.Automation.Setup.Core.Tools;

namespace Siemens.Automation.Setup.Inventory.Worker
{
    /// <summary>
    /// A property may carry several attributes; each is matched and defaulted on its own, so a
    /// later one can overwrite what an earlier one set.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Property, AllowMultiple = true)]
    public class CommandLineParameterAttribute : System.Attribute
    {
        public string ShortName { get; set; }
        public string Name { get; set; }
        public string HelpString { get; set; }
        public bool IsRequired { get; set; }
        public string DefaultValue { get; set; }

        /// <summary>
        /// ctor
        /// </summary>
        public CommandLineParameterAttribute(string shortName)
        {
            // Name starts equal to ShortName, so a parameter declared without Name matches and
            // shows in usage by its short name.
            this.ShortName = shortName;
            this.Name = shortName;
        }
    }

    public class CommandLineParser
    {
        public List<CommandLineParameterAttribute> Misused { get; private set; }
        public List<CommandLineParameterAttribute> Recognized { get; private set; }
        public List<string> NotRecognized { get; private set; }
        public string UsageInfo { get; private set; }

        public T Parse<T>(IEnumerable<string> args)
        {
            Misused = new List<CommandLineParameterAttribute>();
            Recognized = new List<CommandLineParameterAttribute>();
            NotRecognized = new List<string>();
            StringBuilder sb = new StringBuilder();

            T obj = default(T);
            Type type = typeof(T);
            // Only a public parameterless constructor is used; without one Parse returns
            // default(T) and leaves UsageInfo unchanged.
            ConstructorInfo ci = type.GetConstructor(Type.EmptyTypes);
            if (ci != null)
            {
                obj = (T)ci.Invoke(null);
                // With null or empty args no property is visited: DefaultValue is not applied,
                // required parameters are not reported, and UsageInfo holds only its heading.
                if (obj != null && args != null && args.GetEnumerator().MoveNext())
                {
                    List<string> usedArgs = new List<string>();
                    foreach (var pi in type.GetProperties())
                    {
                        object[] attrs = pi.GetCustomAttributes(typeof(CommandLineParameterAttribute), true);
                        if (attrs != null && attrs.Length > 0)
                        {
                            foreach (object attr in attrs)
                            {
                                CommandLineParameterAttribute clp = attr as CommandLineParameterAttribute;
                                if (clp != null)
                                {
                                    // For LogFile this yields "-l <argument> or /log <argument>:
                                    // REQUIRED! Log file path"; bool properties omit "
                                    // <argument>".
                                    sb.AppendLine(string.Format("-{0}{2} or /{1}{2}:{3} {4}", clp.ShortName, clp.Name, ((pi.PropertyType == typeof(bool)) ? string.Empty : " <argument>"), (clp.IsRequired) ? " REQUIRED!" : string.Empty, clp.HelpString));
                                    SetProperty(obj, pi, clp, args, usedArgs);
                                }
                            }
                        }
                    }
                    // Matching is by string value, so an unmatched token equal to any consumed
                    // token is not reported.
                    foreach (string arg in args)
                    {
                        if (!usedArgs.Contains(arg))
                        {
                            NotRecognized.Add(arg);
                        }
                    }
                }
                this.UsageInfo = "USAGE INFO: " + Environment.NewLine +  sb.ToString();
            }
            return obj;
        }

        private void SetProperty(object obj, PropertyInfo pi, CommandLineParameterAttribute attr, IEnumerable<string> args, List<string> recognizedArgs)
        {
            bool isSet = false;
            bool isMisused = false;
            // Each attribute rescans all tokens from the start and stops at its first match, so a
            // repeated option uses only its first occurrence.
            IEnumerator<string> argsEnum = args.GetEnumerator();
            while (argsEnum.MoveNext())
            {
                string current = argsEnum.Current;
                string inlinedValue = null;
                // Any run of '/' and '-' is stripped, so "-log", "/log" and "--log" all match
                // LogFile; a token without a prefix is only ever consumed as a value.
                string arg = current.TrimStart('/', '-');
                if (arg.Length != current.Length)
                {
                    // Accepted forms are -name, -name=value and the same with ShortName;
                    // "-o=x.xml" gives inlinedValue "x.xml".
                    if (string.Compare(arg, attr.ShortName, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        if (arg.IndexOf(attr.ShortName + "=", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            inlinedValue = arg.Substring(attr.ShortName.Length + 1);
                        }
                        else if (string.Compare(arg, attr.Name, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            if (arg.IndexOf(attr.Name + "=", StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                continue;
                            }
                            inlinedValue = arg.Substring(attr.Name.Length + 1);
                        }
                    }
                    recognizedArgs.Add(current);
                    isMisused = true;
                    // A bool is set by presence alone; text after '=' is not read, so "-q=false"
                    // also sets true.
                    if (pi.PropertyType == typeof(bool))
                    {
                        pi.SetValue(obj, true, null);
                        isSet = true;
                        break;
                    }
                    else if (inlinedValue == null && argsEnum.MoveNext())
                    {
                        current = argsEnum.Current;
                    }
                    else
                    {
                        current = inlinedValue;
                    }
                    if (current == null)
                    {
                        break;
                    }
                    // An int that fails to parse, or any type other than bool, int or string,
                    // stays unset and misused, though a separate value token is still recorded as
                    // used.
                    if (pi.PropertyType == typeof(int))
                    {
                        int i = 0;
                        if (int.TryParse(current, out i))
                        {
                            pi.SetValue(obj, i, null);
                            isSet = true;
                        }
                    }
                    else if (pi.PropertyType == typeof(string))
                    {
                        pi.SetValue(obj, current, null);
                        isSet = true;
                    }
                    if (inlinedValue == null)
                    {
                        recognizedArgs.Add(current);
                    }
                    break;
                }
            }

            // When nothing was set, DefaultValue converted to the property type overwrites any
            // value the constructor gave, so a string with no DefaultValue becomes null.
            if (isSet)
            {
                isMisused = false;
                this.Recognized.Add(attr);
            }
            else if (pi.PropertyType == typeof(string))
            {
                pi.SetValue(obj, attr.DefaultValue, null);
            }
            else if (pi.PropertyType == typeof(bool))
            {
                pi.SetValue(obj, General.ConvertString<bool>(attr.DefaultValue, false), null);
            }
            else if (pi.PropertyType == typeof(int))
            {
                pi.SetValue(obj, General.ConvertString<int>(attr.DefaultValue, 0), null);
            }

            // Misused gets the attribute when a token matched but no value was written, or when it
            // is required and was never set.
            if (isMisused)
            {
                this.Misused.Add(attr);
            }
            else if (attr.IsRequired && !isSet)
            {
                this.Misused.Add(attr);
            }
        }
    }
}

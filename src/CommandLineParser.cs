/*
 * Fills a new instance of an options class from command-line tokens by reflection. Parse creates
 * the object, then, for each public property's CommandLineParameterAttribute, adds a usage line
 * and lets SetProperty scan all tokens, collecting consumed tokens in a shared list. Tokens not in
 * that list then go to NotRecognized. SetProperty puts the attribute in Recognized when a value
 * was stored, and in Misused when the option appeared without a usable value or a required one was
 * absent. The three lists are reset on every call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Siemens.Automation.Setup.Core.Tools;

namespace Siemens.Automation.Setup.Inventory.Worker
{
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
            StringBuilder usageBuilder = new StringBuilder();
            
            T result = default(T);
            Type type = typeof(T);
            
            // Only a type with a public parameterless constructor is filled; otherwise default(T)
            // is returned and UsageInfo keeps its previous value.
            ConstructorInfo cInfo = type.GetConstructor(Type.EmptyTypes);
            if (cInfo != null)
            {
                result = (T)cInfo.Invoke(null);
                // The tokens are enumerated once per attribute and once more below, so they must
                // come out the same each time. With no tokens, no property is touched, no usage
                // line is built and no required option is reported.
                if (result != null && args != null && args.GetEnumerator().MoveNext())
                {
                    List<string> recognizedArgs = new List<string>();
                    foreach (PropertyInfo pi in type.GetProperties())
                    {
                        object[] possibleAttributes = pi.GetCustomAttributes(typeof(CommandLineParameterAttribute), true);
                        
						if (possibleAttributes != null && possibleAttributes.Length > 0)
                        {
                            foreach (object oAttr in possibleAttributes)
                            {
                                CommandLineParameterAttribute cmdLineAttr = oAttr as CommandLineParameterAttribute;
                                if (cmdLineAttr != null)
                                {
                                    // For a required string option with short name l and name log
                                    // this gives "-l <argument> or /log <argument>: REQUIRED! Log
                                    // file path"; bool options omit the argument placeholder.
                                    usageBuilder.AppendLine(string.Format("-{0}{2} or /{1}{2}:{3} {4}",
                                                                          cmdLineAttr.ShortName,
                                                                          cmdLineAttr.Name,
                                                                          pi.PropertyType == typeof(bool) ?
                                                                          string.Empty :
                                                                          " <argument>",
                                                                          cmdLineAttr.IsRequired ?
                                                                          " REQUIRED!" :
                                                                          string.Empty,
                                                                          cmdLineAttr.HelpString));
                                    // Each attribute gets its own pass, so on a property with
                                    // several attributes, a pass that finds no token writes its
                                    // default over whatever an earlier pass stored.
                                    SetProperty(result, pi, cmdLineAttr, args, recognizedArgs);
                                }
                            }
                        }
                    }

                    foreach (string arg in args)
                    {
                        // Comparison is by string value, so a token equal to one consumed
                        // elsewhere, such as a repeated switch, counts as recognized.
                        if (!recognizedArgs.Contains(arg))
                        {
                            NotRecognized.Add(arg);
                        }
                    }
                }
                UsageInfo = "USAGE INFO: " + Environment.NewLine + usageBuilder.ToString();
            }
            return result;
        }

        private void SetProperty(object obj,
                                 PropertyInfo pi,
                                 CommandLineParameterAttribute attr,
                                 IEnumerable<string> args,
                                 List<string> recognizedArgs)
        {
            bool valueSet = false; // is the argument destination set with value
            bool argFound = false; // is the argument found in the provided comand line
            // Only the first matching occurrence is used, since every matched path ends in break.
            IEnumerator<string> it = args.GetEnumerator();
            while (it.MoveNext())
            {
                string current = it.Current;
                string inlinedValue = null;

                // Any run of leading slashes and dashes is stripped, so "--log" and "/-log" both
                // match. A token without them is never treated as an option here.
                string cleaned = current.TrimStart(new char[] {'/', '-'});
                
                if (cleaned.Length != current.Length)
                {
                    // With short name l and name log, "/log=run.txt" fails the exact "l" and the
                    // "l=" tests, fails the exact "log" test, then matches "log=" and yields the
                    // inlined value "run.txt".
                    if (string.Compare(cleaned, attr.ShortName, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        if (cleaned.IndexOf(attr.ShortName + "=", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            inlinedValue = cleaned.Substring(attr.ShortName.Length + 1);
                        }
                        else if (string.Compare(cleaned, attr.Name, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            if (cleaned.IndexOf(attr.Name + "=", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                inlinedValue = cleaned.Substring(attr.Name.Length + 1);
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }
                    // The option token is marked consumed even if no value follows, so it never
                    // shows up in NotRecognized.
                    recognizedArgs.Add(current);
                    argFound = true;

					// if it is a boolean, mere apperearance of the parameter implies setting it to "true"
                    if (pi.PropertyType == typeof(bool))
                    {
                        // Inlined text is ignored for bools, so "-q=false" still sets true.
                        pi.SetValue(obj, true, null);
                        valueSet = true;
                        break;
                    }
					
					// if "value" part not in-lined (i.e. xxx=yyy) take next element as a "value"
                    if (inlinedValue == null && it.MoveNext())
                    {
                        // The next token is taken whatever it looks like, so "-l -q" stores "-q"
                        // as the log value.
                        current = it.Current;
                    }
                    else
                    {
                        current = inlinedValue;
                    }
                    
					// Null means the option was the last token and had no inlined value. argFound
					// stays true, so the attribute lands in Misused.
					if (current == null)
                    {
                        break;
                    }

                    // Properties of types other than bool, int and string are assigned neither
                    // here nor in the default branch, so when given they end up in Misused.
                    if (pi.PropertyType == typeof(int))
                    {
                        int tmp = 0;
                        // A non-numeric value leaves valueSet false, so the property gets its
                        // default and the attribute is reported as misused.
                        if (int.TryParse(current, out tmp))
                        {
                            pi.SetValue(obj, tmp, null);
                            valueSet = true;
                        }
                    }
                    else if (pi.PropertyType == typeof(string))
                    {
                        pi.SetValue(obj, current, null);
                        valueSet = true;
                    }

                    if (inlinedValue != null)
                    {
                        break;
                    }
                    else
                    {
                        // The separate value token is consumed too, which keeps it out of
                        // NotRecognized even when it failed to parse.
                        recognizedArgs.Add(current);
                        break;
                    }
                }
            }

            if (valueSet)
            {
                // Clearing argFound keeps an option that was set successfully out of Misused.
                argFound = false;
                Recognized.Add(attr);
            }
            else
            {
                if (pi.PropertyType == typeof(string))
                {
                    // String options without a DefaultValue are set to null here.
                    pi.SetValue(obj, attr.DefaultValue, null);
                }
                else if (pi.PropertyType == typeof(bool))
                {
                    // Bool and int defaults are converted from the DefaultValue text by
                    // General.ConvertString.
                    pi.SetValue(obj, General.ConvertString(attr.DefaultValue, false), null);
                }
                else if (pi.PropertyType == typeof(int))
                {
                    pi.SetValue(obj, General.ConvertString(attr.DefaultValue, 0), null);
                }
            }

            // argFound still being true means the option appeared but nothing was stored: it was
            // last with no value, its int failed to parse, or its type is unsupported.
            if (argFound)
            {
                Misused.Add(attr);
            }
            else if (attr.IsRequired && !valueSet)
            {
                Misused.Add(attr);
            }
        }
    }
}

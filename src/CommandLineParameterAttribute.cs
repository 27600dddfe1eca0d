/*
 * An attribute that names one command-line option on a property, giving its help text, whether it
 * is required and the default text written when it is absent.
 */
using System;

namespace Siemens.Automation.Setup.Inventory.Worker
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class CommandLineParameterAttribute : Attribute
    {
        public string ShortName { get; set; }
        
		public string Name { get; set; }
		
        public string HelpString { get; set; }
        
        public bool IsRequired { get; set; }
        
        public string DefaultValue { get; set; }
        
		public CommandLineParameterAttribute(string shortName)
        {
            ShortName = shortName;
            // The long name falls back to the short one.
            Name = shortName;
        }
    }
}

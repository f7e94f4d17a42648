/*
 * Declares an attribute for events and methods that carries one settable name string.
 */
using System;

namespace MelmeNix
{
    [AttributeUsage(AttributeTargets.Event |AttributeTargets.Method)]
    class WELSAVOAttribute : Attribute
    {
        public string Name { get; set; }
        public WELSAVOAttribute(string name)
        {
            this.Name = name;
        }
    }
}

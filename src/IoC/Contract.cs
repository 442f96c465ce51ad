/*
 * Holds an export's type, name and index; a new instance starts with Index set to int.MaxValue.
 */
using System;
using System.ComponentModel.Composition.Primitives;

namespace Sparrow.IoC
{
    public class Contract
    {
        public Contract()
        {
            Index = int.MaxValue;
        }

        public Type ExportType { get; set; }

        public string Name { get; set; }

        public int Index { get; set; }
    }
}

/*
 * An MEF export attribute that carries an integer Index next to the contract name or type; a class
 * may carry it several times, and subclasses do not inherit it.
 */
using System;
using System.ComponentModel.Composition;

namespace Sparrow.IoC
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public class OrderedExportAttribute : ExportAttribute
    {
        /// <summary>
        /// Leaves Index at 0, whereas a new Contract starts at int.MaxValue.
        /// </summary>
        public OrderedExportAttribute() : base() { }

        public OrderedExportAttribute(string contractName, int index)
            : base(contractName)
        {
            Index = index;
        }

        public OrderedExportAttribute(Type contractType, int index)
            : base(contractType)
        {
            Index = index;
        }

        public OrderedExportAttribute(string contractName, Type contractType, int index)
            : base(contractName, contractType)
        {
            Index = index;
        }

        public int Index { get; set; }
    }
}

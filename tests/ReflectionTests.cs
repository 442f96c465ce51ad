/*
 * Checks the reflection helpers against Sample, a class with a class attribute, two constructors,
 * a field, read-only, static and indexed properties, overloads, an out parameter, a generic method
 * and a throwing method. One test drives the cached Metadata by member name; the other goes
 * through Proxy and the dynamic wrapper, including how each treats unknown names.
 */
using System.ComponentModel;
using Microsoft.CSharp.RuntimeBinder;
using Sparrow.Reflection;
using Xunit;

namespace Sparrow.Tests
{
    [Description("sample")]
    public class Sample
    {
        /// <summary>
        /// A field, not a property, so it is reached through Fields.
        /// </summary>
        public int Count = 3;

        public Sample() { }

        public Sample(string name) { Name = name; }

        public string Name { get; set; }

        // Read-only, static and indexed properties must not stop the metadata from being built.
        public int Twice { get { return Count * 2; } }

        public static int Version { get { return 2; } }

        /// <summary>
        /// Both indexers are properties named Item, so metadata keyed by name meets the same name
        /// twice.
        /// </summary>
        public int this[int index] { get { return index; } }

        public string this[string key] { get { return key; } }

        public string Greet(string who) { return Name + " greets " + who; }

        public void Clear() { Name = null; }

        // Overloads, out parameters and generic methods must not stop the metadata from being built.
        public bool Equals(Sample other) { return other != null && other.Name == Name; }

        public bool TryTwice(out int twice) { twice = Twice; return true; }

        public T Echo<T>(T value) { return value; }

        public string Fail() { throw new System.InvalidOperationException("failed"); }
    }

    public class ReflectionTests
    {
        [Fact]
        public void MetadataReadsWritesAndInvokes()
        {
            var sample = new Sample("ann");
            var metadata = sample.Metadata();

            // Another instance gives the very same object because the cache keeps one Metadata per
            // type.
            Assert.Same(metadata, new Sample().Metadata());
            Assert.Equal("Sample", metadata.Class.Name);
            Assert.Contains(metadata.Class.Attributes, a => a.Attribute is DescriptionAttribute);
            // Constructors are keyed by ".ctor#" and a number; Sample has two, so "#3" is absent
            // and reads as null instead of throwing.
            Assert.NotNull(metadata.Constructors[".ctor#1"]);
            Assert.NotNull(metadata.Constructors[".ctor#2"]);
            Assert.Null(metadata.Constructors[".ctor#3"]);

            metadata.Properties["Name"].SetValue(sample, "bob");
            Assert.Equal("bob", metadata.Properties["Name"].GetValue(sample));
            Assert.Equal(6, metadata.Properties["Twice"].GetValue(sample));
            // A static property ignores the instance, so passing null works.
            Assert.Equal(2, metadata.Properties["Version"].GetValue(null));
            Assert.Equal(3, metadata.Fields["Count"].GetValue(sample));
            Assert.Equal("bob greets cy", metadata.Methods["Greet"].Invoke(sample, "cy"));
            // A void method gives null from Invoke.
            Assert.Null(metadata.Methods["Clear"].Invoke(sample));
            Assert.Null(sample.Name);

            // The out value is written back into the arguments array: TryTwice sets it to Twice,
            // which is Count 3 times 2, giving 6.
            var arguments = new object[1];
            Assert.Equal(true, metadata.Methods["TryTwice"].Invoke(sample, arguments));
            Assert.Equal(6, arguments[0]);
            // Only checks that the generic method is listed; it is never invoked.
            Assert.NotNull(metadata.Methods["Echo"]);
        }

        [Fact]
        public void ProxyReachesMembersByName()
        {
            var sample = new Sample("ann");
            var proxy = sample.Proxy();
            dynamic dynamic = sample.Dynamic();

            dynamic.Name = "bob";
            Assert.Equal("bob", sample.Name);
            Assert.Equal("bob", dynamic.Name);
            Assert.Equal(3, dynamic.Count);
            Assert.Equal("bob greets cy", dynamic.Greet("cy"));
            // The exception reaches the caller as Fail threw it, not wrapped, so its message stays
            // "failed".
            Assert.Equal("failed", Assert.Throws<System.InvalidOperationException>(() => dynamic.Fail()).Message);
            dynamic.Name = null;
            Assert.Null(dynamic.Name);

            // Unknown names read as null, are not written, and fail to bind.
            proxy["Missing"] = "x";
            Assert.Null(proxy["Missing"]);
            // Unlike the proxy, the dynamic wrapper throws for unknown names, whether read or
            // called.
            Assert.Throws<RuntimeBinderException>(() => dynamic.Missing);
            Assert.Throws<RuntimeBinderException>(() => dynamic.Missing());

            proxy.Properties["Name"] = "dan";
            Assert.Equal("dan", proxy.Properties["Name"]);
            Assert.Equal(3, proxy.Fields["Count"]);
            // An unknown field reads as null too.
            Assert.Null(proxy.Fields["Missing"]);
            Assert.Equal("dan greets cy", proxy.Methods.Invoke("Greet", "cy"));
            Assert.Null(proxy.Methods.Invoke("Missing"));
        }
    }
}

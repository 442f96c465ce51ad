/*
 * Wraps an object for dynamic access: member reads, writes and calls made through the dynamic
 * keyword are resolved by name against the metadata that Metadata() returns for the wrapped
 * instance. Reads try a property first and then a field, writes go to properties only, and calls
 * go through the method metadata. The Methods, Properties and Fields helper proxies are each built
 * from the same instance the first time they are read.
 */
using System;
using System.Dynamic;

namespace Sparrow.Reflection
{
        public class Proxy : DynamicObject
        {
            public Proxy(Object instance)
            {
                this.Instance = instance;
                // The lambdas read this.Instance only when Value is first requested, so each
                // helper sees whatever Instance holds at that moment, not at construction.
                this._Methods = new Lazy<MethodProxy>(() => new MethodProxy(this.Instance));
                this._Properties = new Lazy<PropertyProxy>(() => new PropertyProxy(this.Instance));
                this._Fields = new Lazy<FieldProxy>(() => new FieldProxy(this.Instance));
            }

            protected object Instance { get; set; }

            private System.Lazy<MethodProxy> _Methods;
            public MethodProxy Methods { get { return _Methods.Value; } }

            private System.Lazy<PropertyProxy> _Properties;
            public PropertyProxy Properties { get { return _Properties.Value; } }

            private System.Lazy<FieldProxy> _Fields;
            public FieldProxy Fields { get { return _Fields.Value; } }

            public object this[string name]
            {
                get
                {
                    // Properties take precedence over fields of the same name; a name found in
                    // neither returns null, the same as a member whose value is null.
                    PropertyMetadata pm = Instance.Metadata().Properties[name];
                    if (pm != null)
                        return pm.GetValue(this.Instance);

                    FieldMetadata fm = Instance.Metadata().Fields[name];
                    if (fm != null)
                        return fm.GetValue(this.Instance);

                    return null;
                }
                set
                {
                    // Only properties are written; a field name or an unknown name is silently
                    // ignored.
                    PropertyMetadata pm = Instance.Metadata().Properties[name];
                    if (pm != null)
                        pm.SetValue(this.Instance, value);
                }
            }

            public override bool TryGetMember(GetMemberBinder binder, out object result)
            {
                result = this[binder.Name];
                // A member holding null is still found; only a missing name fails to bind.
                return result != null || Instance.Metadata().Properties[binder.Name] != null
                    || Instance.Metadata().Fields[binder.Name] != null;
            }

            public override bool TrySetMember(SetMemberBinder binder, object value)
            {
                // Always reports success, so assigning an unknown member through dynamic raises no
                // binder error and the value is simply dropped.
                this[binder.Name] = value;
                return true;
            }

            public override bool TryInvokeMember(System.Dynamic.InvokeMemberBinder binder, object[] args, out object result)
            {
                result = null;
                MethodMetadata mm = null;
                try
                {
                    mm = Instance.Metadata().Methods[binder.Name];
                    if (mm != null)
                    {
                        // The wrapped instance and the raw argument array go straight to the
                        // method metadata; its return value, null included, becomes the call
                        // result.
                        result = mm.Invoke(this.Instance, args);
                        return true;
                    }

                    return false;
                }
                catch when (mm == null)
                {
                    // Exceptions from the lookup become false, so the caller sees a binding
                    // failure; those from the invoked method reach the caller unchanged.
                    return false;
                }
            }

            public override bool TryInvoke(InvokeBinder binder, object[] args, out object result)
            {
                // The base DynamicObject returns false here, so invoking the proxy itself like a
                // delegate fails at bind time.
                return base.TryInvoke(binder, args, out result);
            }
        }
}

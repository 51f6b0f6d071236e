/*
 * Wraps a value together with a delegate that renders it as text. ToString calls the delegate on
 * the current value, so list controls display whatever the delegate returns, and Object can be
 * replaced after construction.
 */
using System;

namespace Zalnodor.Utility {
    public class ToStringableInstantObject<T> {
        public delegate String ToStringDelegate(T obj);

        ToStringDelegate toStringHandler;
        T obj;

        public ToStringableInstantObject(T obj, ToStringDelegate toStringHandler) {
            this.obj = obj;
            this.toStringHandler = toStringHandler;
        }

        public T Object {
            get { return this.obj; }
            set { this.obj = value; }
        }

        public override string ToString() {
            return this.toStringHandler(this.obj);
        }
    }
}

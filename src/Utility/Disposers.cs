/*
 * InstantDisposer runs a supplied delegate when disposed. CombineDisposer is a list of disposables
 * that it disposes in insertion order and then empties, so a second Dispose does nothing.
 */
using System.Collections.Generic;

namespace Zalnodor.Utility
{
    public class InstantDisposer : System.IDisposable
    {
        //--------------------------------------------------------
        #region Delegate declaration

        private readonly SubDelegate dispose;

        #endregion

        //--------------------------------------------------------
        #region Constructors

        public InstantDisposer(SubDelegate dispose)
        {
            this.dispose = dispose;
        }

        #endregion

        //--------------------------------------------------------
        #region IDisposable メンバ

        public void Dispose()
        {
            // Runs the delegate on every call, so disposing twice runs it twice. A null delegate
            // throws NullReferenceException here.
            dispose();
        }

        #endregion
    }

    public class CombineDisposer : List<System.IDisposable>, System.IDisposable
    {
        //--------------------------------------------------------
        #region Constructors

        public CombineDisposer() : base() { }
        
        /// <summary>
        /// The separate first parameter makes at least one argument required, and null entries are
        /// dropped by Add.
        /// </summary>
        public CombineDisposer(System.IDisposable disposer, params System.IDisposable[] disposers)
            : this()
        {
            Add(disposer);
            
            foreach (System.IDisposable disp in disposers)
                Add(disp);
        }
        public CombineDisposer(IEnumerable<System.IDisposable> disposers)
            : this()
        {
            foreach (System.IDisposable disp in disposers)
                Add(disp);
        }

        #endregion

        //--------------------------------------------------------
        #region IDisposable メンバ

        public void Dispose()
        {
            // Disposes items in the order they were added. If one throws, the remaining items are
            // not disposed and the list is not cleared.
            foreach (System.IDisposable disp in this)
                disp.Dispose();
            Clear();
        }

        #endregion

        //--------------------------------------------------------
        #region Public Methods

        public new CombineDisposer Add(System.IDisposable disposer)
        {
            // This Add hides List.Add, so the null check and chaining apply only when called
            // through a CombineDisposer reference. An example of chaining is new
            // CombineDisposer().Add(a).Add(b).
            if (disposer != null)
                base.Add(disposer);
            return this;    // add メソッド連結用
        }

        #endregion
    }
}

/*
 * Provides one shared placeholder value. The private constructor keeps Value the only instance.
 */
namespace Zalnodor.Utility {
    public class VoidType {
        public static readonly VoidType Value = new VoidType();
        private VoidType() { }
    }
}

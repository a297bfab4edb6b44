/*
 * Pairs a name with an object in a plain, mutable value type.
 */
namespace AlteTor.Client.Office
{
    public struct RunningObject
    {
        public string name;
        public object o;
    }
}

namespace Popo{
    /// <summary>
    /// Game hooks, installed once every survivor and its catalog entry exists.
    /// </summary>
    class Hook
    {
        internal static void Hooks(){
        }
    }
}

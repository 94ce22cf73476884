/*
 * Gives function-block control modules their own subclass of CModuleBase.
 */
using Newtonsoft.Json;
using SaftyRelay8903.UndoRedo;
using System.Windows;
using System.Windows.Controls;

namespace SaftyRelay8903.Database
{
    public class CModuleBase_FBControl : CModuleBase
    {
        public CModuleBase_FBControl() { }
    }
}

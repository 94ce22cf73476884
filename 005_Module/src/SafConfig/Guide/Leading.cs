/*
 * Only enumerations are declared here, with no logic; ShowMode has internal access while Moves and
 * Steps are public.
 */
using System.Windows;
using System.Windows.Controls;

namespace SafConfig.Guide
{
    public enum Moves
    {
        ProjectMoves,
        ModuleMoves
    }
    enum ShowMode
    {
        Vols,
        Steps
    }

    public enum Steps
    {
        CreateNewProject,
        ProjectControl,
        CreateNewItem,
        CreateNewSensor,
        MoveItem,
        MoveSensor,
        Lining,
        DeleteItem,
    }

}

namespace SaftyRelay8901.Projects
{
    /// <summary>
    /// The project's status (text, colour, which toolbar buttons are enabled): 8903's, under the name 8901 uses
    /// </summary>
    public class CProjectStatus : SaftyRelay8903.Projects.CProjectStatus
    {
    }
}

namespace BRARITOR.Syvelix.App.Models
{
    /// <summary>
    /// Menu entries; the numbers are the ids MainPage.NavigateFromMenu switches on.
    /// </summary>
    public enum MenuItemType
    {
        Agenda = 0,
        About = 1,
        Stand = 2,
        Result = 3,
        ResultPro = 4,
        ResultRon = 5,
        Event = 7,
        Logout = 8
    }
}

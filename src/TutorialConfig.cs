/// <summary>
/// The tutorial steps of the game. A step is named after the character, the room and what is to
/// be done; Nothing means no step.
/// </summary>
public class TutorialConfig
{
    public enum TutorialType
    {
        Nothing,
        Assets,
        Citty_Mouse_Lounge_Food,
        Freddy_Caterpillar_Lounge,
        Freddy_Kitchen_Food,
        Freddy_Kitchen_Drink
    }
}

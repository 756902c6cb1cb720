/// <summary>
/// An item that a character or an animal eats when it is dropped on it.
/// </summary>
public interface IamEatable
{
    FoodType.FoodTaste GetTaste();

    void BeginEat();
}

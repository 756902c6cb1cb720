/// <summary>
/// An item that can be put on a table spot (food). Nothing in the scripts calls a member through
/// this type yet; the table that puts items on its spots does.
/// </summary>
public interface IDropOnTable
{
}

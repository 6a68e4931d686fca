/// <summary>
/// Add is 1 and Remove is 2; zero is not a member.
/// </summary>
public enum LSMarbleActionAddOrRemove
{
    Add = 1,
    Remove = 2
}

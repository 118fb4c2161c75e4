/// <summary>
/// Which liquor art a store liquor card shows.
/// </summary>
public enum LiquorImageType
{
	Small,
	Medium,
	Large
}

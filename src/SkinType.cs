/// <summary>
/// The values are the type index that Items.lastSelectedSkinTypeIndex stores.
/// </summary>
public enum SkinType
{
    premium = 0,
    veteran = 1
}

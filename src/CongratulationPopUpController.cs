/// <summary>
/// Opens a confirm popup from a named prefab, keeping its yes/no handling.
/// </summary>
public class CongratulationPopUpController : ConfirmPopUpController
{
    public static CongratulationPopUpController Create(string prefabName)
    {
        return Show<CongratulationPopUpController>(prefabName);
    }
}

/// <summary>Asks for a rating; once the player rated, the map asks no more.</summary>
public class RateUsPopUp : BasePopUp
{
    public void OnClickRate()
    {
        UnlockManager.instance.SaveRateused();
        Close();
    }
}

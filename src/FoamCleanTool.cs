/// <summary>The shower: dragged over the hair it washes off the foam; onFoamOverEvt is raised once none is left.</summary>
public class FoamCleanTool : FoamTool
{
    protected override bool showsFoam
    {
        get { return false; }
    }
}

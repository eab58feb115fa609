/*
 * Shows in solvedByLabel how many players solved a level of a pack. Init stores the pack and level
 * and, only when both are given, asks the level manager for the count. A zero result triggers a
 * second request whose callback fills the label later; any other count is written at once.
 * OnDisable clears the stored pack and level.
 */
using UnityEngine;
using Fenlera;
using Syreza;

public class SolvedByController : MonoBehaviour 
{
    // Public
    public UnityEngine.UI.Text  solvedByLabel;

    // Public data
    public int? currentLevel = null;
    public int? currentPack = null;

    // Setters
    public void Init(int? currentLevel = null, int? currentPack = null)
    {
        this.currentLevel = currentLevel;
        this.currentPack = currentPack;

        if (currentLevel.HasValue && currentPack.HasValue)
        {
            var solvedBy = Singleton<MasterCommanderBase>.Instance.LevelManagerMain.GetSolvedBy(currentPack.Value, currentLevel.Value, null);
            if (solvedBy == 0)
            {
                Singleton<MasterCommanderBase>.Instance.LevelManagerMain.GetSolvedBy(currentPack.Value, currentLevel.Value, (int count) =>
                {
                    if (solvedByLabel != null)
                        solvedByLabel.text = count.ToString();
                    });
            }
            else if (solvedByLabel != null)
                solvedByLabel.text = solvedBy.ToString();
                
        }
        
    }

    void OnDisable()
    {
        currentLevel = null;
        currentPack = null;
    }
}

/*
 * Describes one train and reads or sets its unlock state through the Data singleton; the train
 * "hst" always counts as unlocked.
 */
using UnityEngine;

[System.Serializable]
public class TrainInfo {
    public string title;
    public int index;
    public string id;
    public string country;
    public string year;
    public bool available;

    public bool isUnlocked ()
    {
        if (id == "hst")
        {
            return true;
        }
        return Data.data().isTrainUnlocked(id);
    }

    public void setUnlocked ()
    {
        Data.data().setTrainUnlocked(id);
    }
}

/*
 * Posts the id, Gold, Advertise and the current map's best score as a form to the leaderboard
 * server, without reading the reply.
 */
using UnityEngine;

public class PlayerSaveCloud
{
    public static void SaveCloud(string id)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        form.AddField("Gold", PlayerSave.GetInt("Gold"));
        form.AddField("Advertise", PlayerSave.GetInt("Advertise"));
        form.AddField(Score.instance.nameMapGame, PlayerSave.GetInt(Score.instance.nameMapGame));

        new WWW(Leaderbord.instance.server, form);
    }
}

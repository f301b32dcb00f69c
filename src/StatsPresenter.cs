/*
 * Each time it is enabled, rebuilds its children as one stat card per entry in the scene player's
 * `Stats`.
 */
using UnityEngine;

public class StatsPresenter : MonoBehaviour
{
    public CombatStatCard StatCardPrefab;

    void OnEnable()
    {
        var player = FindObjectOfType<Player>();
        if( player == null )
        {
            return;
        }

        foreach( Transform tf in transform )
        {
            // Unity's `Destroy` takes effect at the end of the frame, so the old cards still exist
            // while the new ones are added.
            Destroy(tf.gameObject);
        }

        for( int i = 0; i < player.Stats.Count; i++ )
        {
            var card = Instantiate(StatCardPrefab, transform);
            card.Populate(player.Stats[i]);
        }
    }
}

/*
 * MoveToPlayer stores a player transform and starts a coroutine that pulls this object toward the
 * player's current position each frame. The blend factor rises by 4 per second, so the pull lasts
 * about a quarter second.
 */
using UnityEngine;
using System.Collections;

public class CoinMagnet : MonoBehaviour
{
    private Transform _player;

    public void MoveToPlayer(Transform player)
    {
        _player = player;
        StartCoroutine(Move());
    }

    private IEnumerator Move()
    {
        float time = 0;
        while (time < 1)
        {
            transform.position = Vector3.Lerp(transform.position, _player.position, time);
            time += Time.deltaTime * 4;
            yield return null;
        }
    }

    private void Update()
    {
        if (_player == null)
            return;
        transform.position = Vector3.MoveTowards(transform.position, _player.position, 0f);
    }
}

/*
 * While enabled, checks once a minute and plays the configured clip with a five percent chance,
 * through the audio manager fetched in Start.
 */
using UnityEngine;
using System.Collections;
using IXBERO.Core;
using CIGEnums;

public class RandomSfxPlayer : MonoBehaviour
{
    [SerializeField]
    private AudioClipType _clip;

    private CIGAudioManager _audioPlayer;

    private IEnumerator _randomSfxRoutine;

    // Use this for initialization
    private void Start()
    {
        _audioPlayer = SingletonMonobehaviour<CIGAudioManager>.Instance;
    }

    private void OnEnable()
    {
        // Keeping the enumerator lets OnDisable stop this exact run; re-enabling starts a fresh
        // one.
        StartCoroutine(_randomSfxRoutine = RandomSfxBehaviour());
    }

    private void OnDisable()
    {
        StopCoroutine(_randomSfxRoutine);
    }

    private IEnumerator RandomSfxBehaviour()
    {
        while (true)
        {
            yield return new WaitForSeconds(60f);

            if (_audioPlayer != null)
            {
                int _rng = UnityEngine.Random.Range(0, 100);

                // Range(0, 100) returns 0 to 99, so 0 to 4 pass: five in a hundred.
                if (_rng < 5)
                {
                    _audioPlayer.PlayAudioClip(_clip);
                }
            }
        }
    }
}

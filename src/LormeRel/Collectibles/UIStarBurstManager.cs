using System.Collections;
using UnityEngine;

namespace LormeRel.Collectibles
{
    /// <summary>
    /// Sends a burst of stars flying from a spot on screen into the star wallet.
    /// </summary>
    public class UIStarBurstManager : MonoBehaviour
    {
        public static UIStarBurstManager instance;

        public UIStarWallet wallet;
        public GameObject starPrefab;
        public float flightTime = 0.5f;
        public float staggerTime = 0.1f;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// The wallet is credited at once and counts up while the stars fly; each star that lands
        /// bounces the wallet icon.
        /// </summary>
        public void spawnLocation(Transform location, int starCount, int walletCount)
        {
            wallet.IncrementCounter(walletCount);
            for (int i = 0; i < starCount; i++)
            {
                StartCoroutine(FlyStar(location.position, i * staggerTime));
            }
        }

        IEnumerator FlyStar(Vector3 startPosition, float delay)
        {
            yield return new WaitForSeconds(delay);

            GameObject star = Instantiate(starPrefab, transform);
            star.transform.position = startPosition;
            float elapsedTime = 0f;
            while (elapsedTime < flightTime)
            {
                elapsedTime += Time.deltaTime;
                star.transform.position = Vector3.Lerp(startPosition, wallet.starObject.position, elapsedTime / flightTime);
                yield return null;
            }

            Destroy(star);
            wallet.StarBounce();
        }
    }
}

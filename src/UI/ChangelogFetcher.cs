/*
 * From Awake, requests the changelog from the master server and passes a successful response to
 * ChangeLogWindow's UpdateChangelog, waiting for it to finish. The window's loading sprite is
 * shown for the whole time. On failure, nothing in the window changes apart from hiding the
 * sprite.
 */
using System.Collections;
using UI;
using UnityEngine;

namespace UI
{
    public class ChangelogFetcher : Singleton<ChangelogFetcher>
    {
        public override void Awake()
        {
            base.Awake();
            StartCoroutine(this.FetchUpdates());
        }

        public IEnumerator FetchUpdates()
        {
            Singleton<ChangeLogWindow>.Instance.LoadingSprite.SetActive(true);

            var req = new MasterServerInterface.ReqGetChangelog();
            yield return StartCoroutine(MasterServerInterface.GetChangelog(req));

            if (req.Success)
            {
                // Yielding the IEnumerator makes this coroutine wait until UpdateChangelog,
                // including its per-entry frame yields, has finished.
                yield return Singleton<ChangeLogWindow>.Instance.UpdateChangelog(req.ChangeLog);
            }

            Singleton<ChangeLogWindow>.Instance.LoadingSprite.SetActive(false);
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LORRONEXSocket;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Keeps one pooled DownloadItem per downloading pack, matched by pack_id.
    /// </summary>
    public class DownloadPopupController : MonoBehaviour
    {
        [SerializeField]
        GSInstantiatePool downloadskPool;

        ScrollDynamicLoader scrollDynamicLoader;
        ScrollRect scrollRect;

        List<DownloadItem> downloadItems = new List<DownloadItem>();

        int bgIndex = 0;

        public event Action<int> RemovedFromList;

        void Awake()
        {
            scrollDynamicLoader = GetComponent<ScrollDynamicLoader>();
            scrollRect = GetComponent<ScrollRect>();
        }

        void AddDownloadItem(PackItem.PackInfo packInfo)
        {
            var newItem = downloadskPool.instantiateUIItem(scrollRect.content).GetComponent<DownloadItem>();
            // Backgrounds alternate between bgSprites[0] and [1], so each row needs at least two
            // sprites.
            newItem.InitItem(packInfo, bgIndex % 2);
            downloadItems.Add(newItem);

            scrollDynamicLoader.AddItem(newItem);
            bgIndex++;
           
        }

        /// <summary>
        /// The first yield lets the layout place newly added rows before visibility is measured.
        /// </summary>
        IEnumerator CheckVisibilityOnNextFrame()
        {
            yield return 0;
            //update visible items
            scrollDynamicLoader.CheckVisible();
            //need to wait for layout rebuild
            yield return 0;
        }

        public void FetchData(List<PackItem.PackInfo> downloadingPackInfos)
        {
            ClearData();
            bgIndex = 0;
            for(int i = 0; i< downloadingPackInfos.Count; i++)
            {
                AddDownloadItem(downloadingPackInfos[i]);
            }
            StartCoroutine(CheckVisibilityOnNextFrame());
        }

        /// <summary>
        /// The first pass updates rows that already exist and appends new ones. The second pass
        /// removes rows whose pack is no longer in the list.
        /// </summary>
        public void UpdateDownloadState(List<PackItem.PackInfo> downloadingPackInfos)
        {
            bool changed = false;
            for (int i = 0; i < downloadingPackInfos.Count; i++)
            {
                bool contains = false;
                for (int j = 0; j < downloadItems.Count; j++)
                {
                    if (downloadItems[j].packId == downloadingPackInfos[i].pack_id) //currentlyvisible downloaditems
                    {
                        contains = true;
                        downloadItems[j].SetState(downloadingPackInfos[i], false);
                        break;
                    }
                }
                //if the downloaditem is newly added
                if (!contains)
                {
                    changed = true;
                    AddDownloadItem(downloadingPackInfos[i]);
                }
            }

            //unuseitems that arent downloading anymore
            // The loop runs backwards so that RemoveAt(i) cannot skip the next element.
            for (int i = downloadItems.Count - 1; i >= 0; i--)
            {
                DownloadItem downloadItem = downloadItems[i];
                bool contains = false;

                for (int j = 0; j < downloadingPackInfos.Count; j++)
                {
                    if (downloadItem.packId == downloadingPackInfos[j].pack_id)
                    {
                        contains = true;
                        break;
                    }
                }
                if (!contains)
                {
                    changed = true;
                    if (RemovedFromList != null)
                    {
                        
                        // The event is raised before the row is returned to the pool, while packId
                        // still holds this row's value.
                        RemovedFromList(downloadItems[i].packId);
                    }
                    downloadskPool.unUseItem(downloadItems[i].GetComponent<GSInstantiatePoolItem>());
                    scrollDynamicLoader.RemoveItem(downloadItems[i]);
                    downloadItems.RemoveAt(i);
                }
            }

            // Both additions and removals set changed, so either forces this redraw and visibility
            // check.
            if (changed)
            {
                //ugly as hell, just to redraw the updated scrolview
                scrollRect.content.GetComponent<GridLayoutGroup>().startCorner = GridLayoutGroup.Corner.UpperRight;
                scrollRect.content.GetComponent<GridLayoutGroup>().startCorner = GridLayoutGroup.Corner.UpperLeft;
                StartCoroutine(CheckVisibilityOnNextFrame());
            }
        }

        public void OnClosed()
        {
            ClearData();
        }

        /// <summary>
        /// The loader is cleared before the pool, so it never keeps references to rows that have
        /// already been returned.
        /// </summary>
        private void ClearData()
        {

            scrollDynamicLoader.Clear();
            downloadItems.Clear();
            downloadskPool.unUseAll();
        }
    }
}

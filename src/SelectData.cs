/*
 * Extends SharedData with selection-screen calls into UPJPlugin: featured content, adding and
 * cropping own pictures and reporting pack deletion. When fakeModule is set, Update advances pack
 * states and featured data comes from SharedData.UPJModule_Test.
 */
using System;
using Mkey;

using UnityEngine;

public class SelectData : SharedData
{
    public bool fakeModule;
    public int fakeFeaturedCount = 3;

    internal override void Update()
    {
        if (fakeModule)
        {
            FakeUpdatePacksState();
        }
    }

    private void FakeUpdatePacksState() 
    {
        for (int i = 0; i < packInfoList.Count; i++)
        {
            if (packInfoList[i].state < 1.0f)
            {
                // Rises 0.08 per second and caps at 1, so a pack starting at 0 fills in 12.5
                // seconds.
                packInfoList[i].state = Mathf.Clamp01(packInfoList[i].state + Time.deltaTime * ((float)0.08f));                
            }
        }
    }

    public System.IntPtr LoadFeaturedSelectPack()
    {
        if (fakeModule) 
        {
            return SharedData.UPJModule_Test.FakeFeaturedSelect();
        }

        return UPJPlugin.upjContentLoad("action=Featured", true, FeaturedScheme);
    }

    public FeaturedItem.FeaturedItemInfo[] FakeFeaturedInfo()
    {
        return SharedData.UPJModule_Test.FakeFeaturedInfo(fakeFeaturedCount);
    }

    public int AddOwnPicture(string path, GameboardSettings.PictureType pictureType)
    {
        // ScaleAndCrop treats a negative result as failure.
        return UPJPlugin.upjSyspackAddPicture(path, pictureType);
    }

    public int CropPicture(int picId, int x, int y, int width, int height, int angle)
    {
        // Returns the new picture's id; ScaleAndCrop treats any value above -1 as success.
        return UPJPlugin.upjCropPicture(picId, x, y, width, height, angle);
    }

    public void SendPackDeleted(int id)
    {
        UPJPlugin.upjContentLoad("action=remove_pack&pack_id=" + id, false, null);
    }
}

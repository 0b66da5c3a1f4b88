/*
 * Converts server JSON, read through LORRONEXJson, into the game's store, offer, news, daily,
 * board-setting and config objects. Each public method is a stateless static call that reads one
 * reply or one part of a reply. The store parsers nest, with category cells building their pack
 * lists through ParseStorePackInfos, and toggle parsing filters against cells parsed earlier. Sale
 * fields and the caller's stamp are copied together, and only when a "saleleft" value is present.
 * Optional sections give null, -1 or 0 when their key is null, so callers must check for these.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static parsers that turn server JSON (LORRONEXJson) into the game's data objects. Each parser sizes
/// its result from the JSON array count, so an empty array gives an empty result, not null.
/// </summary>
public class RequestData {

    /// <summary>
    /// Builds one featured banner per array entry. The image path is always read, and the other
    /// fields are set only when their keys are non-null.
    /// </summary>
    public static FeaturedItem.FeaturedItemInfo[] ParseFeaturedContentJson (LORRONEXJson jFeatured, int stamp) {
        FeaturedItem.FeaturedItemInfo[] featured_responce = new FeaturedItem.FeaturedItemInfo[jFeatured.count];
        for (int i = 0; i < jFeatured.count; i++) {
            LORRONEXJson jItem = jFeatured[i];

            featured_responce[i] = new FeaturedItem.FeaturedItemInfo {
                featured_image_path = jItem["featured_image_path"].asString,
            };
            if (!jItem["id"].isNull) {
                featured_responce[i].id = jItem["id"].asInt;
            }
            if (!jItem["url"].isNull) {
                featured_responce[i].url = jItem["url"].asString;
            }
            // Sets should_add_titles to false explicitly when the key is null, so the item never
            // depends on a value from the JSON reader.
            if (!jItem["should_add_titles"].isNull) {
                featured_responce[i].should_add_titles = jItem["should_add_titles"].asBool;
            } else {
                featured_responce[i].should_add_titles = false;
            }

            if (!jItem["labels"].isNull) {
                featured_responce[i].label = jItem["labels"].asString;
            }
            // The sale message and the caller's stamp are kept only alongside a sale count, so an
            // item without "saleleft" keeps default sale fields even if "salemsg" is sent.
            if (!jItem["saleleft"].isNull) {
                featured_responce[i].saleleft = jItem["saleleft"].asInt;
                featured_responce[i].stamp = stamp;
                featured_responce[i].salemsg = jItem["salemsg"].asString;
            }
        }
        return (featured_responce);
    }

    /// <summary>
    /// Pairs each category's name and id with the packs from its "main_items" array. Elements are
    /// filled field by field, and the same stamp is passed down to every pack.
    /// </summary>
    public static CategoryCellItem.CategoryCellInfo[] ParseMainCategoriesResponce(LORRONEXJson mainJson, int stamp) {
        CategoryCellItem.CategoryCellInfo[] mainResponce = new CategoryCellItem.CategoryCellInfo[mainJson.count];
        for (int i = 0; i < mainJson.count; i++) {
            LORRONEXJson jItem = mainJson[i];

            mainResponce[i].categoryTabInfo = new CategoryTabItem.CategoryTabInfo {
                name_category = jItem["name_category"].asString,
                id_category = jItem["id_category"].asInt
            };
            LORRONEXJson mainPackJson = jItem["main_items"];
            mainResponce[i].packInfos = ParseStorePackInfos(mainPackJson, stamp);
        }
        return mainResponce;
    }

    /// <summary>
    /// Reads every pack field unconditionally. The JSON key "purchase_id" is stored in purchseId.
    /// The sale trio is filled as in the featured parser.
    /// </summary>
    public static StorePackItem.StorePackInfo[] ParseStorePackInfos(LORRONEXJson packJson, int stamp) {
        StorePackItem.StorePackInfo[] storePackInfo = new StorePackItem.StorePackInfo[packJson.count];
        for (int i = 0; i < packJson.count; i++) {
            LORRONEXJson jPack = packJson[i];

            storePackInfo[i] = new StorePackItem.StorePackInfo {
                name = jPack["name"].asString,
                icon_pack = jPack["icon_pack"].asString,
                id = jPack["id"].asInt,
                app_store_price = jPack["app_store_price"].asInt,
                downloads = jPack["downloads"].asInt,
                labels = jPack["labels"].asString,
                purchseId = jPack["purchase_id"].asString,
            };
            if (!jPack["saleleft"].isNull) {
                storePackInfo[i].saleleft = jPack["saleleft"].asInt;
                storePackInfo[i].salemsg = jPack["salemsg"].asString;
                storePackInfo[i].stamp = stamp;
            }
        }

        return storePackInfo;
    }

    /// <summary>
    /// Keeps a server toggle only when some already parsed category cell has the same name and id
    /// and at least one pack, which hides tabs for empty categories.
    /// </summary>
    public static CategoryTabItem.CategoryTabInfo[] ParseCategoriesToggleResponce(LORRONEXJson jToggles,
                                                                       CategoryCellItem.CategoryCellInfo[] categoryCellInfos) {
        List<CategoryTabItem.CategoryTabInfo> toggleInfo = new List<CategoryTabItem.CategoryTabInfo>();
        for (int i = 0; i < jToggles.count; i++) {
            LORRONEXJson jItem = jToggles[i];

            string name_category = jItem["name_category"].asString;
            int id_category = jItem["id_category"].asInt;

            // Every matching cell adds its own toggle, so two cells with the same name and id give
            // two identical toggles. The output follows the order of the toggle array, not the
            // order of the cells.
            foreach (CategoryCellItem.CategoryCellInfo catInfo in categoryCellInfos) {
                if (name_category.Equals(catInfo.categoryTabInfo.name_category) &&
                    id_category == catInfo.categoryTabInfo.id_category &&
                    catInfo.packInfos.Length > 0) {
                    toggleInfo.Add(new CategoryTabItem.CategoryTabInfo {
                        name_category = name_category,
                        id_category = id_category
                    });
                }
            }
        }
        return toggleInfo.ToArray();
    }

    /// <summary>
    /// Parses one pack for the preview screen. Unlike the store pack parser, this also reads the
    /// category names and the preview image list.
    /// </summary>
    public static PackPreviewStore.PackPreviewInfo ParsePreviewInfos(LORRONEXJson jPack, int stamp) {
        PackPreviewStore.PackPreviewInfo previewInfo = new PackPreviewStore.PackPreviewInfo {
            name = jPack["name"].asString,
            icon_pack = jPack["icon_pack"].asString,
            id = jPack["id"].asInt,
            app_store_price = jPack["app_store_price"].asInt,
            downloads = jPack["downloads"].asInt,
            purchase_id = jPack["purchase_id"].asString,
            labels = jPack["labels"].asString,
            category_name = jPack["name_category"].asString.Replace(",", ", "),
        };

        if (!jPack["saleleft"].isNull) {
            previewInfo.saleleft = jPack["saleleft"].asInt;
            previewInfo.salemsg = jPack["salemsg"].asString;
            previewInfo.stamp = stamp;
        }

        LORRONEXJson jPreviewUrls = jPack["preview_image_path"];
        // The array is sized from the JSON count, so a pack with no preview entries gets an empty
        // array.
        previewInfo.preview_image_path = new string[jPreviewUrls.count];
        for (int i = 0; i < jPreviewUrls.count; i++) {
            previewInfo.preview_image_path[i] = jPreviewUrls[i].asString;
        }

        return previewInfo;
    }

    /// <summary>
    /// Both lists are created before parsing, so a reply without offers or settings still returns
    /// empty, non-null lists.
    /// </summary>
    public static OfferResponse ParseOffersResponse(LORRONEXJson jResp) {
        OfferResponse response = new OfferResponse {
            offers = new List<OfferInfo>(),
            settings = new List<OfferPlace>(),
        };

        LORRONEXJson jOffers = jResp["offers"];
        for (int i = 0; i < jOffers.count; i++) {
            response.offers.Add(new OfferInfo {
                id = jOffers[i]["offer_id"].asString,
                purchase_id = jOffers[i]["purchase_id"].asString,
                discount_image = jOffers[i]["composite_view"]["discount_image"].asString,
                should_add_title = jOffers[i]["composite_view"]["should_add_titles"].asBool,
                title = jOffers[i]["composite_view"]["title"].asString,
                places = PasreStringList(jOffers[i]["places"]),
                inapps = ParseOfferInapps(jOffers[i]["composite_view"]["inapps"]),
            });
        }

        // Each setting entry pairs a place name with a chance value and a start value, both read
        // as integers.
        LORRONEXJson jSettins = jResp["settings"];
        for (int i = 0; i < jSettins.count; i++) {
            response.settings.Add(new OfferPlace () {
                chance = jSettins[i]["chance"].asInt,
                place = jSettins[i]["place"].asString,
                start = jSettins[i]["start"].asInt,
            });
        }

        return response;
    }

    /// <summary>
    /// Reads a JSON array of strings in order, and gives an empty list when the count is zero.
    /// </summary>
    static List<string> PasreStringList (LORRONEXJson jPlaces) {
        List<string> list = new List<string>();
        for (int i = 0; i < jPlaces.count; i++) {
            list.Add(jPlaces[i].asString);
        }
        return list;
    }

    /// <summary>
    /// Builds each inapp by passing its JSON node to the OfferInappInfo constructor, which does the
    /// reading.
    /// </summary>
    public static List<OfferInappInfo> ParseOfferInapps(LORRONEXJson jInapps) {
        List<OfferInappInfo> list = new List<OfferInappInfo>();
        for (int i = 0; i < jInapps.count; i++) {
            OfferInappInfo info = new OfferInappInfo(jInapps[i]);
            list.Add(info);
        }
        return list;
    }

    /// <summary>
    /// Reads the same fields as one entry of ParseOffersResponse, except places, which stays at its
    /// default.
    /// </summary>
    public static OfferInfo ParseSingleOffersResponse(LORRONEXJson jOffers) {
        OfferInfo info = new OfferInfo {
            id = jOffers["offer_id"].asString,
            discount_image = jOffers["composite_view"]["discount_image"].asString,
            purchase_id = jOffers["purchase_id"].asString,
            should_add_title = jOffers["composite_view"]["should_add_titles"].asBool,
            title = jOffers["composite_view"]["title"].asString,
            inapps = ParseOfferInapps(jOffers["composite_view"]["inapps"]),
        };
        return info;
    }

    /// <summary>
    /// Maps each entry of the "news" array to a NewsInfo. The JSON key "icon_url" fills url and
    /// "news_id" fills id.
    /// </summary>
    public static NewsItem.NewsInfo[] ParseNews(LORRONEXJson upjJson) {
        LORRONEXJson tempJson = upjJson["news"];
        NewsItem.NewsInfo[] news = new NewsItem.NewsInfo[tempJson.count];
        for (int i = 0; i < tempJson.count; i++) {
            LORRONEXJson jItem = tempJson[i];
            news[i] = new NewsItem.NewsInfo() {
                id = jItem["news_id"].asInt,
                title = jItem["title"].asString,
                description = jItem["description"].asString,
                url = jItem["icon_url"].asString,
                type = jItem["type"].asString,
                value = jItem["value"].asString
            };
        }
        return news;
    }

    /// <summary>
    /// Returns null when there is no config section. Otherwise shape, size and rotation are each
    /// marked Server when the server sends a recognised value, and User otherwise, with the value
    /// left at its default.
    /// </summary>
    public static GameboardSettings.SettingsConfig ParseGameboardSettingsConfig(LORRONEXJson upjJson) {
        if (!upjJson["config"].isNull) {
            GameboardSettings.SettingsConfig config = new GameboardSettings.SettingsConfig() ;
            LORRONEXJson jConfig = upjJson["config"];

            string shape = jConfig["default_shape"].asString;
            // Only "classic", "rect" and "wave" are matched, case-sensitively. Any other string,
            // such as "Classic", leaves the shape to the user.
            if (shape.Equals("classic")) {
                config.shape = GameboardSettings.GameShape.Classic;
                config.shapeType = GameboardSettings.SettingType.Server;
            } else if (shape.Equals("rect")) {
                config.shape = GameboardSettings.GameShape.Rectangle;
                config.shapeType = GameboardSettings.SettingType.Server;
            } else if (shape.Equals("wave")) {
                config.shape = GameboardSettings.GameShape.Wave;
                config.shapeType = GameboardSettings.SettingType.Server;
            } else {
                config.shapeType = GameboardSettings.SettingType.User;
            }

            int pieces_count = jConfig["default_size"].asInt;
            // A zero size, which is also what a missing key reads as, marks the size as a user
            // setting.
            if (pieces_count == 0) {
                config.sizeType = GameboardSettings.SettingType.User;
            } else {
                // The piece count from the server is turned into a size value by
                // GameboardSettings.PieceCountToGameSize, not stored directly.
                config.size = GameboardSettings.PieceCountToGameSize(pieces_count);
                config.sizeType = GameboardSettings.SettingType.Server;
            }

            string rotation = jConfig["default_rotation"].asString;
            // Only the exact strings "on" and "off" count as server settings, and anything else
            // leaves rotation to the user.
            if (rotation.Equals("on")) {
                config.rotation = true;
                config.rotationType = GameboardSettings.SettingType.Server;
            } else if (rotation.Equals("off")) {
                config.rotation = false;
                config.rotationType = GameboardSettings.SettingType.Server;
            } else {
                config.rotationType = GameboardSettings.SettingType.User;
            }

            return config;
        }
        return null;
    }

    /// <summary>
    /// Reuses NewsInfo for gift packs so they can go through the same news data type. Type is
    /// always "pack", and value repeats the pack id as a string.
    /// </summary>
    public static NewsItem.NewsInfo[] ParseGifts (LORRONEXJson upjJson) {
        LORRONEXJson tempJson = upjJson["gift_packs"];
        NewsItem.NewsInfo[] news = new NewsItem.NewsInfo[tempJson.count];
        for (int i = 0; i < tempJson.count; i++) {
            LORRONEXJson jItem = tempJson[i];
            news[i] = new NewsItem.NewsInfo() {
                id = jItem["id"].asInt,
                title = jItem["name"].asString,
                description = jItem["gift_msg"].asString,
                url = jItem["icon_pack"].asString,
                type = "pack",
                value = jItem["id"].asString
            };
        }
        return news;
    }

    /// <summary>
    /// Only an integer value of exactly 1 allows rating, so 0, 2 or any other value gives false.
    /// </summary>
    public static bool ParseStartSession (LORRONEXJson upjJson) {
        bool allow_rate = upjJson["allow_rate"].asInt == 1;
        return allow_rate;
    }

    public static DailyInfo ParseDaily(LORRONEXJson json) {
        // Both image paths must be present, otherwise the method returns null and no daily puzzle
        // is described, even if an id is sent.
        if (!json["day_free_preview"].isNull && !json["day_free"].isNull) {
            return new DailyInfo {
                pathFull = json["day_free"].asString,
                pathPreview = json["day_free_preview"].asString,
                id = json["daily_puzzle_id"].asInt
            };
        }
        return null;
    }

    public static ConfigManager.TermsPopupData ParseTermsPopup(LORRONEXJson j) {
        // Returns null when there is no "tos" section. Otherwise it copies the popup id, texts and
        // URL.
        if (!j["tos"].isNull) {
            LORRONEXJson jData = j["tos"];
            ConfigManager.TermsPopupData data = new ConfigManager.TermsPopupData {
                id = jData["id"].asInt,
                bodyText = jData["text"].asString,
                buttonText = jData["text_ok"].asString,
                urlButtonText = jData["text_url"].asString,
                url = jData["url"].asString,
            };
            return data;
        }
        return null;
    }

    public static int ParseInAppState(LORRONEXJson j) {
        // -1 means the "inapps" key was null, while any present value is returned as an integer.
        int inAppState = -1;
        if (!j["inapps"].isNull) {
            inAppState = j["inapps"].asInt;
        }
        return inAppState;
    }

    /// <summary>
    /// Maps a position name to an integer: on tablets "left" gives 0, "right" 1, "top" 2 and
    /// "bottom" 3, while phones accept only "left" and "right". Unknown names and null keys give
    /// -1.
    /// </summary>
    public static int ParseBannerPosition(LORRONEXJson j) {
        int pos = -1;
        // The device type decides which key is read, so a phone never looks at
        // "banner_pos_tablet", and the other way round.
        if (GeneralSettings.IsTablet) {
            if (!j["banner_pos_tablet"].isNull) {
                string van = j["banner_pos_tablet"].asString;
                if (van.Equals("right")) {
                    pos = 1;
                } else if (van.Equals("left")) {
                    pos = 0;
                } else if (van.Equals("top")) {
                    pos = 2;
                } else if (van.Equals("bottom")) {
                    pos = 3;
                }
                return pos;
            }
        } else {
            if (!j["banner_pos_phone"].isNull) {
                string van = j["banner_pos_phone"].asString;
                if (van.Equals("right")) {
                    pos = 1;
                } else if (van.Equals("left")) {
                    pos = 0;
                }
            }
            return pos;
        }
        return pos;
    }

    /// <summary>
    /// Builds a flag sum from the "allow_share" names: "own" 1, "daily" 2, "pack_default" 4 and
    /// "pack_store" 8. For example, ["own", "pack_store"] gives 9, while unknown names and a null
    /// key add nothing.
    /// </summary>
    public static int ParseShareMask(LORRONEXJson j) {
        int mask = 0;
        if (!j["allow_share"].isNull) {
            LORRONEXJson ja = j["allow_share"];
            for (int i = 0; i < ja.count; i++) {
                string val = ja[i].asString;
                if (val.Equals("pack_default")) {
                    // Values are added, so a name listed twice counts twice. For example,
                    // ["daily", "daily"] gives 4, the same value as "pack_default".
                    mask += 4;
                } else if (val.Equals("pack_store")) {
                    mask += 8;
                } else if (val.Equals("daily")) {
                    mask += 2;
                } else if (val.Equals("own")) {
                    mask += 1;
                }
            }
        }
        return mask;
    }

    /// <summary>
    /// Returns null when there is no "events" key. Otherwise it lists each event's name with the
    /// service read from its "sdk" key.
    /// </summary>
    public static ConfigManager.ServerEventResponse ParseConfig(LORRONEXJson json) {
        if (!json["events"].isNull) {
            ConfigManager.ServerEventResponse response = new ConfigManager.ServerEventResponse();
            response.events = new List<ConfigManager.ServerEvent>();
            LORRONEXJson events = json["events"];
            for (int i = 0; i < events.count; i++) {
                LORRONEXJson e = events[i];
                response.events.Add(new ConfigManager.ServerEvent {
                    eventName = e["name"].asString,
                    service = e["sdk"].asString,
                });
            }
            return response;
        }
        return null;
    }
}

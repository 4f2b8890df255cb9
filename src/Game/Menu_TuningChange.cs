/*
 * Shows a modal that tells the player about a game tuning change and, when there is a reward, lets
 * them collect it. Create builds the title background, OK button and texts, and picks text keys
 * and a reward from config by the given context. It also starts loading the character texture and
 * a tracked coroutine that draws the sprite once the texture arrives. Clicking OK spawns reward
 * doobers from the grid icons, runs the optional callback and closes the menu. Destroy stops the
 * coroutine before unloading the texture and removing the sprite.
 */
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using System;
using System.Collections;
using ResourceDooberManager = RALREVAN.WB.ResourceDooberManager;
using ResourceLoadingManager = RALREVAN.WB.ResourceLoadingManager;

namespace Game {
    public class Menu_TuningChange : Menu_Base {
        /// <summary>
        /// Holds the most recently constructed instance, read through Get; the constructor
        /// overwrites it and the finalizer clears it only when it still refers to the object being
        /// finalized, so collecting an older instance never erases a newer one.
        /// </summary>
        private static Menu_TuningChange s_instance;
        private ResourceCollection m_pReward;
        private UIResourceCostList m_pUIResourceGrid_Reward;
        private Action m_action_OnClick_OK;
        /// <summary>
        /// -1 means no character texture is loaded or pending; Create sets the handle through the
        /// loading call and Destroy unloads it and resets it to -1.
        /// </summary>
        private long m_iCharacterAssetHandle = -1L;
        private tk2dSpriteFromTexture m_pSprite_Character;

        public Menu_TuningChange() {
            s_instance = this;
        }

        /// <summary>
        /// Maps the shared depth slots to this menu's values, which equal the matching members of
        /// the nested LocalSpriteDepth enum (Button gives 14, Background 24); Scroller_Max stays
        /// 12, and any slot not listed, including zero, gives 0.
        /// </summary>
        public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth) {
            switch (eLocalSpriteDepth) {
                default:
                    if ((int) eLocalSpriteDepth != 0) {
                        break;
                    }
                    return 0;

                case Menu_Base.LocalSpriteDepth.Scroller_Max:
                    return 12;

                case Menu_Base.LocalSpriteDepth.ButtonDecal:
                    return 13;

                case Menu_Base.LocalSpriteDepth.Button:
                    return 14;

                case Menu_Base.LocalSpriteDepth.Text:
                    return 15;

                case Menu_Base.LocalSpriteDepth.Text_Outline:
                    return 0x10;

                case Menu_Base.LocalSpriteDepth.Rectangle_Front:
                    return 0x11;

                case Menu_Base.LocalSpriteDepth.Rectangle_Mid:
                    return 0x12;

                case Menu_Base.LocalSpriteDepth.Rectangle_Back:
                    return 0x13;

                case Menu_Base.LocalSpriteDepth.Background:
                    return 0x18;
            }
            return 0;
        }

        public static Menu_TuningChange Get {
            get {
                return s_instance;
            }
        }

        ~Menu_TuningChange() {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public void Create(Context eContext, Action action_OnClick_OK = null) {
            m_action_OnClick_OK = action_OnClick_OK;
            JSON_Menus_Game.JSON_TuningChange jConfig = JSONData.Get.Menus_Game.TuningChange;
            // Render layer 9 stays pushed for every sprite built in Create and is popped at its
            // end; Handle_ShowCharacter pushes it again because it builds its sprite later, after
            // Create has returned.
            MTLTK2D.Get.PushRenderLayer(9);
            Create("Menu XP Transition", 0xa65, 0xa7f, jConfig.MenuConfig);
            // Starts an asynchronous texture load and stores its handle, which the coroutine
            // started on the next line waits on before drawing the character.
            ResourceLoadingManager.Get.BeginLoadingTextureFromRuntimeBundle(jConfig.SpriteConfig_Character.Asset, out m_iCharacterAssetHandle, string.Empty);
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_ShowCharacter(), string.Empty));
            CreateSlicedSprite(jConfig.SpriteConfig_TitleBackground);
            CreateButton(ButtonID.OK.ToString(), jConfig.ButtonConfig_OK, new Action<tk2dUIItem>(this.OnClick_OK), null, null, null, null, null, null);
            string strKey_Title = null;
            string strKey_Message = null;
            switch (eContext) {
                case Context.XPChange_LevelUp:
                    strKey_Title = jConfig.TextKey_XPChange_LevelUp_Title;
                    strKey_Message = jConfig.TextKey_XPChange_LevelUp_Message;
                    m_pReward = EconomyManager.Get.GetResourceCollection(jConfig.RewardContext_XPChange_LevelUp, null, false, false);
                    break;

                case Context.XPChange_NoLevelUp:
                    strKey_Title = jConfig.TextKey_XPChange_NoLevelUp_Title;
                    strKey_Message = jConfig.TextKey_XPChange_NoLevelUp_Message;
                    m_pReward = EconomyManager.Get.GetResourceCollection(jConfig.RewardContext_XPChange_NoLevelUp, null, false, false);
                    break;

                case Context.XPChange_Unknown:
                    strKey_Title = jConfig.TextKey_XPChange_Unknown_Title;
                    strKey_Message = jConfig.TextKey_XPChange_Unknown_Message;
                    m_pReward = EconomyManager.Get.GetResourceCollection(jConfig.RewardContext_XPChange_Unknown, null, false, false);
                    break;

                case Context.ItemChange:
                    strKey_Title = jConfig.TextKey_ItemChange_Title;
                    strKey_Message = jConfig.TextKey_ItemChange_Message;
                    m_pReward = EconomyManager.Get.GetResourceCollection(jConfig.RewardContext_ItemChange, null, false, false);
                    break;

                case Context.Inflation:
                    strKey_Title = jConfig.TextKey_Inflation_Title;
                    strKey_Message = jConfig.TextKey_Inflation_Message;
                    // Only the Inflation reward gets parameters: the player's total in-app
                    // purchase count and current 'hc' balance, both cast to int, passed as
                    // NUM_PURCHASES and HC_WALLET.
                    var pParamDictionary_Reward = new System.Collections.Generic.Dictionary<string, object> {
                        {
                            "NUM_PURCHASES",
                            (int) MTXManager.Get.TotalIAPPurchases
                        },
                        {
                            "HC_WALLET",
                            (int) ResourceManager.Get.GetResourceCount("hc", false)
                        }
                    };
                    m_pReward = EconomyManager.Get.GetResourceCollection(jConfig.RewardContext_Inflation, pParamDictionary_Reward, false, false);
                    break;
            }
            int iPremiumCurrencyReward = 0;
            // A reward whose counts are all zero is dropped, so neither the Collect text nor the
            // reward grid is shown and the OK click spawns no doobers.
            if (m_pReward.IsZeroed()) {
                m_pReward = null;
            }
            if (m_pReward != null) {
                SetText(TextID.Collect.ToString(), jConfig.TextConfig_Collect, null, null);
                // The 20 passed here equals ResourceGrid_Min in the local depth enum.
                m_pUIResourceGrid_Reward = new UIResourceCostList(m_pReward, jConfig.ResourceGrid_Reward, 20, "Tuning Change Reward Icon", PositionParent.transform, false, false, null, null, null, null, null, true, true);
                // The 'hc' amount fills the <NUM_HC> placeholder in the message; with no reward it
                // stays 0, so the message shows "0".
                iPremiumCurrencyReward = (int) m_pReward.GetResourceCount("hc");
            }
            SetText(TextID.Title.ToString(), jConfig.TextConfig_Title, strKey_Title.LocalizeKey(), null);
            SetText(TextID.Message.ToString(), jConfig.TextConfig_Message, strKey_Message.LocalizeKey().Replace("<NUM_HC>", iPremiumCurrencyReward.ToString()), null);
            MTLTK2D.Get.PopRenderLayer();
        }

        public override void Destroy() {
            // Stopping tracked coroutines first keeps Handle_ShowCharacter from resuming against a
            // handle that is about to be unloaded; resetting the handle to -1 makes a second
            // Destroy skip the unload.
            StopAllTrackedCoroutines();
            if (m_iCharacterAssetHandle != -1L) {
                ResourceLoadingManager.Get.UnloadAsset(m_iCharacterAssetHandle);
                m_iCharacterAssetHandle = -1L;
            }
            MTLTK2D.SafeDestroy(ref m_pSprite_Character);
            base.Destroy();
        }

        /// <summary>
        /// Spawns one doober burst for each entry in the reward grid, at that icon's global
        /// position, carrying the full count of that resource from m_pReward; a grid with 'hc' and
        /// one other code gives two calls. It then runs the caller's callback, disables the OK
        /// collider so the button takes no more clicks, and closes the menu.
        /// </summary>
        private void OnClick_OK(tk2dUIItem pItem) {
            if (m_pReward != null) {
                int iResourceCostCount = m_pUIResourceGrid_Reward.ResourceCostList.Count;
                for (int i = 0; i < iResourceCostCount; i++) {
                    string strResourceCode = m_pUIResourceGrid_Reward.ResourceCostList[i].ResourceCode;
                    ResourceCollection pResourcesCollection = new ResourceCollection(strResourceCode, m_pReward.GetResourceCount(strResourceCode));
                    ResourceDooberManager.Get.CreateResourceDoobersAtScreenLocation(MTLTK2D.Get.GetGlobalPosition(m_pUIResourceGrid_Reward.ResourceCostList[i].Sprite_Icon.transform), pResourcesCollection, "TuningChangeReward");
                }
            }
            if (m_action_OnClick_OK != null) {
                m_action_OnClick_OK();
            }
            GetButton(ButtonID.OK.ToString()).DisableCollider();
            Close();
        }

        private IEnumerator Handle_ShowCharacter() {
            // Waits, as a tracked coroutine that Destroy can stop, until the character texture has
            // finished loading.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ResourceLoadingManager.Get.WaitForAssetToLoad(m_iCharacterAssetHandle), string.Empty));
            JSON_Menus_Game.JSON_TuningChange jConfig = JSONData.Get.Menus_Game.TuningChange;
            MTLTK2D.Get.PushRenderLayer(9);
            var pTexture = ResourceLoadingManager.Get.GetAssetIfLoaded(m_iCharacterAssetHandle) as UnityEngine.Texture2D;
            // The sprite is parented under PositionParent like the rest of the menu and placed at
            // the configured position; Destroy removes it.
            m_pSprite_Character = TK2DFactory.Get.CreateSpriteFromTexture(pTexture, 25f, PositionParent.transform);
            m_pSprite_Character.SetPositionXY(jConfig.SpriteConfig_Character.Pos.V2);
            MTLTK2D.Get.PopRenderLayer();
        }

        public enum ButtonID {
            OK
        }

        /// <summary>
        /// Chooses the title, message and reward context read in Create; NONE has no case there.
        /// </summary>
        public enum Context {
            NONE = -1,
            XPChange_LevelUp = 0,
            XPChange_NoLevelUp = 1,
            XPChange_Unknown = 2,
            ItemChange = 3,
            Inflation = 4
        }

        /// <summary>
        /// Local depth values that ResolveLocalSpriteDepth returns; LAST equals Character (25) and
        /// COUNT is one past it.
        /// </summary>
        public enum LocalSpriteDepth {
            Background = 0x18,
            Button = 14,
            ButtonDecal = 13,
            Character = 0x19,
            COUNT = 0x1a,
            LAST = 0x19,
            Rectangle_Back = 0x13,
            Rectangle_Front = 0x11,
            Rectangle_Mid = 0x12,
            ResourceGrid_Max = 0x17,
            ResourceGrid_Min = 20,
            Scroller_Max = 12,
            Scroller_Min = 0,
            Text = 15,
            Text_Outline = 0x10,
            UNSPECIFIED = -1
        }

        public enum TextID {
            Title = 0,
            Message = 1,
            Collect = 2
        }
    }
}

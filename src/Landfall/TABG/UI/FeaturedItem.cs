/*
 * Shows one featured store bundle as a card whose preview is a live 3D render. Setup reads the
 * bundle's ownership and price, and rebuilds the render texture, world container and preview
 * camera only when the item ID changes. Click, enter and exit events then use the stored item ID,
 * ownership flag and FeaturedSetVisual.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

namespace Landfall.TABG.UI
{
    public class FeaturedItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        /// <summary>
        /// Starts true, so clicks do nothing until Setup finds an item that isn't owned.
        /// </summary>
        private bool owned = true;

        public RawImage m_renderTextureImage;
        public TextMeshProUGUI m_itemDisplayNameText;
        public TextMeshProUGUI m_cost;

        private string itemID;
        private RenderTexture featuredRT;
        private Transform featuredShopContrainer;
        /// <summary>
        /// Preview component found inside the instantiated prefab. It stays null when the set has
        /// no featured prefab, which is why the pointer handlers use ?. on it.
        /// </summary>
        private FeaturedSetVisual visual;

        public void Setup(CatalogItem item, int containerIndex)
        {
            // A null item hides the whole card, so an empty container slot shows nothing.
            if (item == null)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);

            ItemSet featured = ItemSetDatabase.GetSet(item.ItemId);

            // Owned only if every bundled item passes the check: the loop stops at the first one
            // that isn't owned. An empty bundle leaves this false, so the price is shown.
            bool owns = false;
            foreach (string includeditem in item.Bundle.BundledItems)
            {
                owns = PlayFabManager.ValidateOwnerShipItem(includeditem);
                if (owns == false)
                {
                    break;
                }
            }

            // The price is read under the MoneyCoins currency key and shown with an " MC" suffix.
            string costText = owns == false ? (item.VirtualCurrencyPrices[PlayfabKeys.MONEYCOINS_CURRENCY_KEY].ToString() + " MC") : "OWNED";

            m_cost.text = costText;

            owned = owns;

            // Price and ownership above refresh on every call. The costly render setup below runs
            // only when a different item lands in this slot.
            if (itemID == item.ItemId)
                return;

            Rect rect = RectTransformUtility.PixelAdjustRect(m_renderTextureImage.GetComponent<RectTransform>(), GetComponentInParent<Canvas>());

            if (featuredRT != null)
            {
                featuredRT.Release();
                featuredRT = null;
            }
            // The texture is twice the on-screen pixel size with a 24-bit depth buffer. For
            // example, a 300×200 rect gives a 600×400 texture.
            featuredRT = new RenderTexture(Mathf.RoundToInt(rect.width * 2), Mathf.RoundToInt(rect.height * 2), 24);
            featuredRT.format = RenderTextureFormat.ARGB32;
            featuredRT.Create();
            m_renderTextureImage.enabled = true;
            m_renderTextureImage.texture = featuredRT;


            if (featuredShopContrainer != null)
            {
                Destroy(featuredShopContrainer.gameObject);
                featuredShopContrainer = null;
                visual = null;
            }
            // Each slot gets its own spot in world space, spaced 200 units apart on x and z. For
            // example, index 1 gives (600, 200, 200).
            Vector3 offset = new Vector3(400f + containerIndex * 200f, 200f, containerIndex * 200f);
            featuredShopContrainer = new GameObject("FEATURE SHOP CONTAINER " + item.DisplayName).transform;
            featuredShopContrainer.position = offset;

            if (featured.featuredStorePrefab != null)
            {
                GameObject g = Instantiate(featured.featuredStorePrefab, featuredShopContrainer);
                g.transform.localPosition = Vector3.zero;
                Camera cam = g.GetComponentInChildren<Camera>();
                // The 50-unit far clip keeps this camera from reaching a neighbouring slot's
                // container, which is at least 200 units away.
                cam.farClipPlane = 50f;
                cam.targetTexture = featuredRT;
                cam.clearFlags = CameraClearFlags.SolidColor;
                // A fully transparent clear colour lets the UI behind the RawImage show around the
                // model.
                cam.backgroundColor = new Color(0, 0, 0, 0);
                visual = g.GetComponentInChildren<FeaturedSetVisual>();
            }

            m_itemDisplayNameText.text = item.DisplayName;

            itemID = item.ItemId;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Owned items ignore clicks. For unowned items, an affordable one starts a purchase
            // and plays the parent emitter; otherwise the store switches to the MoneyCoins page.
            if (!owned)
            {
                if (PlayFabManager.CanAfford(itemID))
                {
                    PlayfabStoreUIHandler.Instance.TryPurchaseItem(itemID);
                    GetComponentInParent<FMODUnity.StudioEventEmitter>().Play();
                }
                else
                {
                    PlayfabStoreUIHandler.Instance.GoToStoreState(PlayfabStoreUIHandler.StoreState.MoneyCoins);
                }
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            visual?.OnMouseEnterUI();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            visual?.OnMouseExitUI();
        }
    }
}

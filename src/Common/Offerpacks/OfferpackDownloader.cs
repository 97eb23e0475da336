using System;
using System.Collections.Generic;
using Offerpacks;
using UnityEngine;

namespace Common.Offerpacks
{
    /// <summary>
    /// Gets an offerpack's pictures from the files server (CDNDownloader): the thumbnail
    /// (thumbnailGraphic, the shop's cover) and the button icon (mainGraphic). A downloaded file is
    /// kept under persistentDataPath and reused, and each sprite is made once per run.
    /// </summary>
    public class OfferpackDownloader
    {
        private readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        public void TryToGetThumbnail(Offerpack offerpack, Action<Sprite> onSprite)
        {
            TryToGetSprite(offerpack.thumbnailGraphic, onSprite);
        }

        public void TryToGetButton(Offerpack offerpack, Action<Sprite> onSprite)
        {
            TryToGetSprite(offerpack.mainGraphic, onSprite);
        }

        /// <summary>
        /// onSprite runs once the picture is there; an offer without the picture, or a failed
        /// download, never calls it.
        /// </summary>
        private void TryToGetSprite(string path, Action<Sprite> onSprite)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            Sprite sprite;
            if (sprites.TryGetValue(path, out sprite))
            {
                onSprite(sprite);
                return;
            }

            string address = "offerpacks/" + path;
            if (CDNDownloader.IsFilePresent(address))
            {
                onSprite(CreateSprite(path, CDNDownloader.GetFileData(address)));
                return;
            }

            CDNDownloader.DownloadFromCDN(path, www =>
            {
                byte[] data = www.bytes;
                CDNDownloader.SaveFileData(address, data);
                onSprite(CreateSprite(path, data));
            });
        }

        private Sprite CreateSprite(string path, byte[] data)
        {
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(data);
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            sprite.name = path;
            sprites[path] = sprite;
            return sprite;
        }
    }
}

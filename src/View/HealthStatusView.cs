/*
 * Builds a vertical bar of heart icons as a runtime texture on a billboard quad.
 * InitHealthStatusIcons must run first; it slices two strip textures into equal icon blocks, which
 * are static and shared by every bar. CreateHealthStatus picks the three-point set for maxima over
 * 8, sizes the texture to enough hearts for the maximum and fills it. UpdateHealthStatus then
 * redraws every heart for a hitpoint count and uploads the pixels again.
 */
using UnityEngine;
using Core;
namespace View
{
    namespace Characters
    {
        /// <summary>
        /// Shows the hitpoints of a character as a column of hearts.
        /// </summary>
        public class HealthStatusView: MonoBehaviour
        {
            private Texture2D _healthStatusTexture;
            private Color32[] _healthStatusColors;

            private TextureBlocks _texBlock;
            private int _max;

            /// <summary>
            /// One icon set. colors[k] holds the pixels of the k-th equal horizontal band of the
            /// source texture. Block is the pixel count of one band, and Length minus one is the
            /// number of points one heart holds.
            /// </summary>
            private class TextureBlocks
            {
                public Color32[][] colors;

                private int _blocksize;
                private MathExtension.int2 _size;

                public int Length { get { return colors.Length; } }
                public int Block { get { return _blocksize; } }
                public MathExtension.int2 Size
                {
                    get { return _size;  }
                    set { _size = value; _blocksize = value.x * value.y; }
                }
            }

            private static TextureBlocks _heartSingle = new TextureBlocks();
            private static TextureBlocks _heartTriple = new TextureBlocks();

            public static void InitHealthStatusIcons()
            {
                InitHealthIcons(_heartSingle, "GFX/hearts", 2);
                InitHealthIcons(_heartTriple, "GFX/hearts3", 4);
            }

            /// <summary>
            /// Splits the texture into numBlocks bands of height / numBlocks rows each; a 32x64
            /// image with 2 blocks gives two 32x32 bands of 1024 pixels. GetPixels32 starts at the
            /// bottom row, so band 0 is the bottom band, and rows left over by the division are
            /// ignored.
            /// </summary>
            private static void InitHealthIcons(TextureBlocks texBlock, string resource, int numBlocks)
            {
                Texture2D healthIconsTexture = Resources.Load(resource) as Texture2D;
                Color32[] healthIconsColors = healthIconsTexture.GetPixels32();
                texBlock.Size = new MathExtension.int2(healthIconsTexture.width, healthIconsTexture.height / numBlocks);
                texBlock.colors = new Color32[numBlocks][];
                for (int i = 0; i < texBlock.Length; i++)
                {
                    texBlock.colors[i] = new Color32[texBlock.Block];
                    InitColorHearts(texBlock.colors[i], healthIconsColors, i * texBlock.Block, texBlock.Block);
                }
            }

            private static void InitColorHearts(Color32[] heart, Color32[] template, int offset, int size)
            {
                for (int i = 0; i < size; i++)
                {
                    heart[i] = template[offset + i];
                }
            }

            /// <summary>
            /// Expects a renderer on this object and the icon sets already loaded. The bar is left
            /// inactive.
            /// </summary>
            public void CreateHealthStatus(int maxHitpoints)
            {
                var billBoard = this.gameObject.AddComponent<View.Camera.Billboard>();
                billBoard._offset = new Vector3(-0.5f , 0.0f, -0.5f);
                billBoard._basePosition = new Vector3(0.0f, 0.75f, 0.0f);
                billBoard._freeSizeAtFarDistance = 2.0f;
                billBoard._forceScreenSize = true;

                CreateStatusTexture(maxHitpoints);

                this.renderer.material = new Material(Shader.Find("Unlit/Transparent"));
                this.renderer.material.mainTexture = _healthStatusTexture;
                this.renderer.material.mainTextureScale = Vector2.one;
                this.renderer.material.mainTextureOffset = Vector2.zero;
                this.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
                this.renderer.material.mainTexture.filterMode = FilterMode.Trilinear; // polished look

                this.transform.localPosition = new Vector3(0, 1f, 0);
                // Width is 0.3 for the two-band set and 0.6 otherwise; height grows by 0.3 for
                // each heart.
                this.transform.localScale = new Vector3((_texBlock.Length <= 2)?0.3f:0.6f, 0.3f * _max, 1.0f);
                this.gameObject.SetActive(false);
            }

            /// <summary>
            /// Heart k gets the full block while k &lt; q, then one partial heart of block r, then
            /// the empty block 0 for the rest, drawn from the bottom of the texture. For the
            /// three-point set with 4 hearts and 7 points, q = 2 and r = 1, giving full, full,
            /// block 1, empty. In the single set blocks is 1, so r is always 0, and 0 points draws
            /// every heart empty.
            /// </summary>
            public void UpdateHealthStatus(int currentHitpoints)
            {
                int blocks = _texBlock.Length - 1;
                int q = currentHitpoints / blocks;
                int r = currentHitpoints % blocks;
                int i = 0;
                int dst = 0;

                // Hit points above the bar (a raised maximum) fill it and no more.
                for (; i < q && i < _max; i++)
                {
                    CopyHeart(_healthStatusColors, dst, _texBlock.colors[blocks]);
                    dst += _texBlock.Block;
                }

                if (r != 0)
                {
                    if (i < _max)
                    {
                        CopyHeart(_healthStatusColors, dst, _texBlock.colors[r]);
                        i++;
                        dst += _texBlock.Block;
                    }
                }

                for (; i < _max; i++)
                {
                    CopyHeart(_healthStatusColors, dst, _texBlock.colors[0]);
                    dst += _texBlock.Block;
                }

                UpdateStatusTexture();
            }

            /// <summary>
            /// Copies one icon into the bar at offset. The bar is exactly one icon wide, so each
            /// icon fills a single contiguous run of Block pixels.
            /// </summary>
            private void CopyHeart(Color32[] dst, int offset, Color32[] src)
            {
                MathExtension.int2 pos = MathExtension.int2.zero;
                for (pos.y = 0; pos.y < _texBlock.Size.y; pos.y++)
                {
                    int i = pos.y * _texBlock.Size.x;
                    for (pos.x = 0; pos.x < _texBlock.Size.x; pos.x++)
                    {
                        dst[offset + i] = src[i];
                        i++;
                    }
                }
            }

            /// <summary>
            /// count is the number of hearts, rounded up. In the three-point set, 10 points gives
            /// 10 / 3 = 3 plus 1 for the remainder, so 4 hearts; in the single set, 5 points gives
            /// 5 hearts.
            /// </summary>
            private void CreateStatusTexture(int maxHitpoints)
            {
                _texBlock = (maxHitpoints > 8) ? _heartTriple : _heartSingle;
                int size_x = _texBlock.Size.x;
                int blocks = _texBlock.Length - 1;
                int count = maxHitpoints / blocks + ((maxHitpoints % blocks == 0)?0:1);
                int size_y = _texBlock.Size.y * count;
                _max = count;
                _healthStatusColors = new Color32[size_x * size_y];
                _healthStatusTexture = new Texture2D(size_x, size_y, TextureFormat.ARGB32, true);

                // Draws every heart full before the bar is first shown.
                UpdateHealthStatus(maxHitpoints);
                UpdateStatusTexture();
			}

            /// <summary>
            /// Apply(true) rebuilds the mipmaps that the trilinear filter samples.
            /// </summary>
            private void UpdateStatusTexture()
            {
                _healthStatusTexture.SetPixels32(_healthStatusColors);
                _healthStatusTexture.filterMode = FilterMode.Trilinear;
                _healthStatusTexture.anisoLevel = 2;
                _healthStatusTexture.Apply(true);
            }

        }

    }
}

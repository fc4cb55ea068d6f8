/*
 * Scans every object in the active scene, including inactive ones, and picks out those whose names
 * match the orbital part pattern. It groups them by shell number, letter and suffix into
 * OrbitalData entries, hides each part and sorts the entries by n, then l, then m. The first pass
 * over the objects only finds the highest layer number, because every part's transparency is
 * scaled against it before any material is made. Each part gets a material shared by all parts
 * with the same sign and layer. Thumbnails are looked up in Resources by group key, and the other
 * components read orbitalDataList after a parse.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Text.RegularExpressions;
using System.Linq;
using System.IO;

public class OrbitalParser : MonoBehaviour
{
    [Header("Base Material Settings")]
    public Material baseMatPos;
    public Material baseMatNeg;

    [Header("Alpha Settings")]
    [Range(0, 1)] public float minAlpha = 0.05f; // 最内層
    [Range(0, 1)] public float maxAlpha = 0.5f;  // 最外層

    [System.Serializable]
    public class OrbitalData
    {
        public string displayName;
        public int n, l, m;
        public Sprite thumbnail;
        /// <summary>
        /// Every matching scene object that shares this entry's group key, so both signs and all
        /// layers of one orbital end up here.
        /// </summary>
        public List<GameObject> orbitalParts = new List<GameObject>();
    }

    public List<OrbitalData> orbitalDataList = new List<OrbitalData>();
    /// <summary>
    /// Keyed by sign and layer, e.g. "Neg_3", so every part with that pair shares one material
    /// instance; cleared on each parse.
    /// </summary>
    private Dictionary<string, Material> materialCache = new Dictionary<string, Material>();
    
    /// <summary>
    /// A letter missing from this map leaves l at its default 0.
    /// </summary>
    private Dictionary<string, int> l_Map = new Dictionary<string, int>
    {
        { "s", 0 }, { "p", 1 }, { "d", 2 }, { "f", 3 }, { "g", 4 }
    };

    /// <summary>
    /// An empty suffix, as for s orbitals or a bare "2p", gives m = 0; a suffix not listed leaves m
    /// at 0 as well.
    /// </summary>
    private Dictionary<string, int> m_SuffixMap = new Dictionary<string, int>
    {
        // --- p軌道 ---
        { "", 0 }, { "z", 0 },
        { "x", 1 },
        { "y", -1 },

        // --- d軌道 ---
        { "z2", 0 },
        { "xz", 1 }, { "zx", 1 },
        { "yz", -1 }, { "zy", -1 },
        { "x2-y2", 2 },
        { "xy", -2 },

        // --- f軌道 ---
        { "z3", 0 },
        { "xz2", 1 },
        { "yz2", -1 },
        { "z(x2-y2)", 2 },
        { "xyz", -2 },
        { "x(x2-3y2)", 3 },
        { "y(3x2-y2)", -3 }
    };

    [ContextMenu("Run Parse")]
    public void ParseOrbitals()
    {
        // Both collections are emptied first, so running the parse again rebuilds the list instead
        // of adding duplicate entries.
        orbitalDataList.Clear();
        materialCache.Clear();
        var groups = new Dictionary<string, OrbitalData>();
        var allParts = new List<GameObject>();

        foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            // Passing true includes inactive objects, so parts hidden by an earlier parse are
            // found again; each root object itself is also returned.
            foreach (var t in root.GetComponentsInChildren<Transform>(true))
                allParts.Add(t.gameObject);
        }

        // 数字、記号、英字のセットで抽出
        Regex rx = new Regex(@"Orbital_(\d+)([a-z])_?([a-z0-9\(\)\-]*?)_(Pos|Neg)_Layer(\d+)");

        // 全パーツの中で最大のLayer番号を探す
        int globalMaxLayer = 0;
        foreach (var obj in allParts)
        {
            Match m = rx.Match(obj.name);
            if (m.Success)
            {
                int layer = int.Parse(m.Groups[5].Value);
                if (layer > globalMaxLayer) globalMaxLayer = layer;
            }
        }

        // Example: "Orbital_3d_xy_Pos_Layer2" yields n "3", letter "d", suffix "xy", sign "Pos",
        // layer 2; for "Orbital_2s_Pos_Layer0" the lazy suffix stays empty.
        foreach (var obj in allParts)
        {
            Match m = rx.Match(obj.name);
            if (m.Success)
            {
                string n = m.Groups[1].Value;
                string lChar = m.Groups[2].Value;
                string suffix = m.Groups[3].Value; // 数字、記号、英字を含む部分
                string sign = m.Groups[4].Value;
                int layerIdx = int.Parse(m.Groups[5].Value);

                // E.g. "3dxy"; this string is both the dictionary key and the name shown in the UI
                // and used for the thumbnail file.
                string groupKey = n + lChar + suffix;

                // ここで正しく Alpha 値を計算するメソッドを呼ぶ
                ApplyDynamicMaterial(obj, sign, layerIdx, globalMaxLayer);

                // Only the first part of a group builds the entry and loads its thumbnail; later
                // parts only join its part list.
                if (!groups.ContainsKey(groupKey))
                {
                    OrbitalData d = new OrbitalData();
                    d.displayName = groupKey; // 数値化せず、文字列そのもの
                    d.n = int.Parse(n);
                    if (l_Map.ContainsKey(lChar)) d.l = l_Map[lChar];
                    if (m_SuffixMap.ContainsKey(suffix)) d.m = m_SuffixMap[suffix];
                    
                    // --- サムネイル読み込み処理 ---
                    // 1. まず、表示名そのままで探す
                    string path = "Thumbnails/" + d.displayName;
                    // Resources.Load returns null when no Sprite exists at this path, which drives
                    // the fallbacks below.
                    d.thumbnail = Resources.Load<Sprite>(path);

                    // 2. 見つからない場合、画像自体が存在するかをチェックする
                    if (d.thumbnail == null)
                    {
                        // Texture(画像データ)として存在するか確認
                        if (Resources.Load<Texture2D>(path) != null)
                        {
                            // Spriteではないが画像自体はある場合 -> 設定ミスのエラーを出す
                            Debug.LogError($"<color=red>【設定ミス】</color>画像 '{d.displayName}' は見つかりましたが、Spriteとして読み込めません。インスペクターで <b>Sprite Mode を 'Single'</b> に変更してください。");
                        }
                        else
                        {
                            // Texture自体も見つからない場合 -> 拡張子を疑うか、単に存在しない
                            Debug.LogWarning($"サムネイルが見つかりません: {path}");
                        }
                    }
                    
                    // 3. 見つからない場合、もし名前に ".obj" が含まれていたら除去して再挑戦
                    if (d.thumbnail == null && d.displayName.Contains(".obj"))
                    {
                        // ".obj" を消した名前で再度パスを作る
                        path = "Thumbnails/" + d.displayName.Replace(".obj", "");
                        d.thumbnail = Resources.Load<Sprite>(path);
                    }
                    
                    // それでも見つからなければ、ファイル名（拡張子なし）だけで探す最終手段
                    if (d.thumbnail == null)
                    {
                        string fileNameOnly = System.IO.Path.GetFileNameWithoutExtension(d.displayName);
                        d.thumbnail = Resources.Load<Sprite>("Thumbnails/" + fileNameOnly);
                    }

                    groups.Add(groupKey, d);
                }

                // Runs for every matching part, including the one that just created the entry.
                groups[groupKey].orbitalParts.Add(obj);
                // Parts stay hidden until the viewer shows the selected orbital.
                obj.SetActive(false);
            }
        }

        // 2. Listを作成し、ソートを適用
        orbitalDataList = groups.Values.ToList();
        
        // 規則: n -> l -> m の昇順
        orbitalDataList.Sort((a, b) => {
            // Entries that tie on n, l and m, e.g. two unmapped suffixes, compare equal and can
            // come out in any order, since List.Sort is not stable.
            if (a.n != b.n) return a.n.CompareTo(b.n); // nを昇順

            if (a.l != b.l) return a.l.CompareTo(b.l); // lを昇順

            return a.m.CompareTo(b.m); // mを昇順
        });

        Debug.Log($"Parse完了: {orbitalDataList.Count} 種類の軌道を認識しました。");
    }

    /// <summary>
    /// Gives all renderers under obj the cached material for this sign and layer, and creates it on
    /// first use.
    /// </summary>
    private void ApplyDynamicMaterial(GameObject obj, string sign, int layerIdx, int maxLayer)
    {
        var renderers = obj.GetComponentsInChildren<Renderer>(true);
        // Objects with no renderers keep their materials and never create a cache entry.
        if (renderers == null || renderers.Length == 0) return;
        
        // キャッシュキーを生成
        string key = $"{sign}_{layerIdx}";

        // マテリアルがキャッシュにない場合のみ新規作成する
        if (!materialCache.ContainsKey(key))
        {
            // Anything other than "Pos" takes the negative base; the pattern only produces Pos or
            // Neg.
            Material targetBase = (sign == "Pos") ? baseMatPos : baseMatNeg;
            // With no base material nothing is cached, so each later part with this key tries
            // again and also returns here.
            if (targetBase == null) return;

            // 新規マテリアルを作成（一度だけ行われる）
            Material m = new Material(targetBase);
            m.name = "Mat_" + key;

            // Alpha計算
            float t = (maxLayer == 0) ? 1.0f : (float)layerIdx / maxLayer;
            // Example: maxLayer 0 means every part is layer 0, so t = 1 and all of them get
            // maxAlpha.
            float currentAlpha = Mathf.Lerp(minAlpha, maxAlpha, t);
            
            // Color is a struct, so it is copied, changed and assigned back to take effect.
            Color c = m.color;
            c.a = currentAlpha;
            m.color = c;

            // キャッシュに登録
            materialCache.Add(key, m);
        }

        // 全ての Renderer に対して、2回目以降は同じ Material インスタンスを割り当てる
        foreach (var r in renderers)
        {
            r.material = materialCache[key];
        }
    }
}

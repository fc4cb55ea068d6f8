/*
 * Builds the orbital picker under listContent from the parser's sorted list. For each n it adds a
 * header, a row of m column labels and then one row per l. Each of those rows holds an ℓ label,
 * one button per orbital in m order and a trailing name such as "3p軌道". The buttons pass their
 * entry to OrbitalViewer.ShowOrbital. The table is built once in Start, and only if the list is
 * already filled when this component starts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OrbitalTableGenerator : MonoBehaviour
{
    public OrbitalParser parser; 
    public Transform listContent;
    public OrbitalViewer orbitalViewer; // Inspectorでアサイン

    [Header("Prefabs")]
    public GameObject headerPrefab;
    public GameObject rowPrefab;
    public GameObject buttonPrefab;
    public GameObject labelPrefab;

    void Start()
    {
        // ParserがデータをList化した後に呼ばれる想定
        if (parser.orbitalDataList == null || parser.orbitalDataList.Count == 0) return;
        // Runs only when the serialized list already holds entries.
        GenerateTable();
    }

    private void GenerateTable()
    {
        // 既存のUI要素をクリア
        foreach (Transform child in listContent) Destroy(child.gameObject);

        // OrbitalParserでソート済みのListから、n, l階層を抽出
        var nGroups = parser.orbitalDataList
            .GroupBy(d => d.n)
            .OrderBy(g => g.Key); // n昇順

        // OrderBy makes n ascending whatever order the list holds.
        foreach (var nGroup in nGroups)
        {
            int n = nGroup.Key;
            GameObject nHeader = Instantiate(headerPrefab, listContent);
            // コロンなしで表示
            nHeader.GetComponent<TextMeshProUGUI>().text = $"n = {n}";

            // m成分の見出し行を作成 (nごとに1行)
            int maxL = n - 1;
            // n = 3 gives maxL 2, so the header row has five labels, m=-2 to m=2.
            CreateM_HeaderRow(maxL);

            // 軌道名の列 (ℓ=0, ℓ=1...)
            var lGroups = nGroup.GroupBy(d => d.l).OrderBy(g => g.Key);

            foreach (var lGroup in lGroups)
            {
                int l = lGroup.Key;
                GameObject row = Instantiate(rowPrefab, listContent);
                
                // ℓ=番号の表示
                TextMeshProUGUI lLabel = Instantiate(labelPrefab, row.transform).GetComponent<TextMeshProUGUI>();
                // Buttons follow this label in m order and are not placed in their matching m
                // column; a row with fewer orbitals simply has fewer cells.
                lLabel.text = $"ℓ={l}";
                lLabel.color = Color.blue; 

                // mの昇順に並べる
                var sortedParts = lGroup.OrderBy(d => d.m);

                foreach (var data in sortedParts)
                {
                    GameObject btnObj = Instantiate(buttonPrefab, row.transform);

                    // 構成ラベルとサムネイル画像の設定
                    TextMeshProUGUI label = btnObj.GetComponentInChildren<TextMeshProUGUI>();
                    // A prefab without a text child leaves the button unlabelled.
                    if (label) label.text = data.displayName;

                    // 子要素のImageコンポーネントを検索（親自身が持つImageを誤って触らないよう除外）
                    Image[] images = btnObj.GetComponentsInChildren<Image>();
                    // GetComponentsInChildren includes btnObj's own Image, which is why the loop
                    // skips it.
                    foreach (var img in images)
                    {
                        // ボタン自体（btnObj）ではない Image を対象にする
                        if (img.gameObject != btnObj && data.thumbnail != null)
                        {
                            img.sprite = data.thumbnail;
                            img.preserveAspect = true;
                        }
                    }

                    // ボタンアクションの設定
                    Button internalBtn = btnObj.GetComponent<Button>();
                    if (internalBtn != null && orbitalViewer != null)
                    {
                        // Clears listeners added from code before one is added, so each button
                        // calls the viewer once.
                        internalBtn.onClick.RemoveAllListeners(); // 重複登録を防ぐ
                        // The foreach variable is new on each pass, so each lambda holds its own
                        // entry.
                        internalBtn.onClick.AddListener(() => orbitalViewer.ShowOrbital(data));
                    }
                }

                // ℓ記号の見出し（行の右側の見出し）
                TextMeshProUGUI lSymbolLabel = Instantiate(labelPrefab, row.transform).GetComponent<TextMeshProUGUI>();
                // l above 5 gives an empty letter, e.g. "6軌道".
                string lSymbol = GetOrbitalSymbol(l);
                lSymbolLabel.text = $"{n}{lSymbol}軌道"; // 「3p軌道」などの表記
                lSymbolLabel.color = Color.black;
            }
        }
    }

    /// <summary>
    /// The blank first label takes the place of the ℓ label column, and the invisible last one
    /// takes the place of the trailing name, so the m labels sit in the same positions as the row
    /// cells below.
    /// </summary>
    private void CreateM_HeaderRow(int maxL)
    {
        GameObject headerRow = Instantiate(rowPrefab, listContent);
        Instantiate(labelPrefab, headerRow.transform).GetComponent<TextMeshProUGUI>().text = ""; 
        for (int j = -maxL; j <= maxL; j++)
        {
            TextMeshProUGUI mLabel = Instantiate(labelPrefab, headerRow.transform).GetComponent<TextMeshProUGUI>();
            mLabel.text = $"m={j}";
            mLabel.color = new Color(0, 0.5f, 0); 
        }
        // 右端の「軌道」ラベル用スペース
        GameObject rightLabel = Instantiate(labelPrefab, headerRow.transform);
        rightLabel.GetComponent<TextMeshProUGUI>().text = "";
        CanvasGroup cg = rightLabel.AddComponent<CanvasGroup>();
        // Alpha 0 hides the spacer, and turning off raycast blocking keeps it from catching
        // clicks.
        cg.alpha = 0; cg.blocksRaycasts = false;
    }

    private string GetOrbitalSymbol(int l)
    {
        switch (l)
        {
            case 0: return "s";
            case 1: return "p";
            case 2: return "d";
            case 3: return "f";
            case 4: return "g";
            case 5: return "h";
            default: return "";
        }
    }
}

/*
 * Renders a PNG thumbnail for every parsed orbital into the Resources folder where OrbitalParser
 * looks its thumbnails up. Each entry's parts are moved to a fixed spot, rotated, shown, and
 * photographed by an orthographic camera fitted to their bounds. The image is read back from a
 * RenderTexture, and the parts are then hidden and moved back. The parser must have filled its
 * list first.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic; // Listを使うために必要

public class ThumbnailBaker : MonoBehaviour
{
    public OrbitalParser parser; 
    public int iconWidth = 256;
    public int iconHeight = 256;
    // 全体の倍率（1.0で調整、1.2にすると余白が少しできます）
    [Range(1.0f, 2.0f)] public float margin = 1.2f;
    public Camera thumbnailCamera;

    [ContextMenu("Bake Thumbnails to Files")]
    public void BakeThumbnails()
    {
        // 1. Parserの確認
        if (parser == null)
        {
            // With no parser assigned, one is looked for on this object and then on its parents.
            parser = GetComponent<OrbitalParser>();
            if (parser == null) parser = GetComponentInParent<OrbitalParser>();
        }

        if (parser.orbitalDataList == null || parser.orbitalDataList.Count == 0)
        {
            Debug.LogError("リストが空です。まずは 'Run Parse' を実行してください。");
            return;
        }

        // In the editor, dataPath is the project's Assets folder, so files land in
        // Assets/Resources/Thumbnails.
        string folderPath = Application.dataPath + "/Resources/Thumbnails/";
        if (!Directory.Exists(folderPath)) Directory.CreateDirectory(folderPath);

        // One texture and one readback buffer are reused for every entry and released at the end.
        RenderTexture rt = new RenderTexture(iconWidth, iconHeight, 24);
        thumbnailCamera.targetTexture = rt;
        Texture2D screenShot = new Texture2D(iconWidth, iconHeight, TextureFormat.RGBA32, false);

        // All of an entry's parts go to this one point so they overlap as they do in the viewer.
        Vector3 bakingPos = new Vector3(1000, 0, 0);
        int count = 0;

        foreach (var data in parser.orbitalDataList)
        {
            // dataまたはorbitalPartsがnullならスキップ
            if (data == null || data.orbitalParts == null || data.orbitalParts.Count == 0) continue;

            // 復元用の一時リスト
            List<Vector3> originalPositions = new List<Vector3>();
            // Filled in the same order as activeParts, so index i restores the right part.
            List<Quaternion> originalRotations = new List<Quaternion>();
            List<GameObject> activeParts = new List<GameObject>();

            // 1. セットアップ
            foreach (var part in data.orbitalParts)
            {
                if (part == null) continue; // 個別のパーツがnullなら飛ばす
                
                originalPositions.Add(part.transform.position);
                originalRotations.Add(part.transform.rotation);

                part.transform.position = bakingPos;
                // Matches the default value of OrbitalViewer.defaultRotation, so thumbnails face
                // the same way the viewer first shows them.
                part.transform.rotation = Quaternion.Euler(-90f, 45f, 0f);
                part.SetActive(true);
                activeParts.Add(part); // アクティブにしたパーツを覚える
            }

            // An entry whose parts are all null is skipped and not counted.
            if (activeParts.Count == 0) continue; // 1つもパーツがなければスキップ

            // 2. カメラ調整と撮影
            AdjustCameraSize(activeParts); 

            // ReadPixels copies from RenderTexture.active, so the render target is made active
            // before reading.
            thumbnailCamera.Render();
            RenderTexture.active = rt;
            screenShot.ReadPixels(new Rect(0, 0, iconWidth, iconHeight), 0, 0);
            screenShot.Apply();
            
            byte[] bytes = screenShot.EncodeToPNG();
            // The file name is the display name, the same key OrbitalParser uses to load
            // "Thumbnails/" + displayName.
            File.WriteAllBytes(folderPath + data.displayName + ".png", bytes);

            // 3. 復元
            for (int i = 0; i < activeParts.Count; i++)
            {
                // Parts are hidden again as the parse left them; their parents are not changed.
                GameObject part = activeParts[i];
                part.SetActive(false);
                part.transform.position = originalPositions[i];
                part.transform.rotation = originalRotations[i];
            }
            
            count++; // ここで初めて成功したのをカウント
        }        

        // Detaching the texture before it is destroyed keeps the camera from holding a destroyed
        // target.
        thumbnailCamera.targetTexture = null;
        RenderTexture.active = null;
        DestroyImmediate(rt);
        DestroyImmediate(screenShot);
        Debug.Log($"完了: {count} 種類の画像を保存しました。");
    }
    
    /// <summary>
    /// Only the orthographic size is set; the camera must already be orthographic and aimed at the
    /// baking point.
    /// </summary>
    private void AdjustCameraSize(List<GameObject> parts)
    {
        Bounds combinedBounds = new Bounds();
        // The first renderer's bounds seed the union, so the default zero-size Bounds at the
        // origin is never added to it.
        bool first = true;

        foreach (var part in parts)
        {
            if (part == null) continue;

            Renderer[] renderers = part.GetComponentsInChildren<Renderer>();
            foreach (var r in renderers)
            {
                if (first)
                {
                    combinedBounds = r.bounds;
                    first = false;
                }
                else
                {
                    combinedBounds.Encapsulate(r.bounds);
                }
            }
        }
        
        // With no renderers, the camera keeps the size from the previous entry.
        if (first) return; 

        // カメラの視野角を考慮して、横方向も含めた大きさを算出
        float objectSize = Mathf.Max(combinedBounds.extents.y, combinedBounds.extents.x / thumbnailCamera.aspect);

        // margin を適用（これで最終調整）
        thumbnailCamera.orthographicSize = Mathf.Max(objectSize * margin, 0.1f);
    }
}

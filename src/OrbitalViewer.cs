/*
 * Turns the pivot on mouse drag or a one-finger swipe, and moves the main camera along z on the
 * scroll wheel or a two-finger pinch. When the screen is touched, touch handling runs and the
 * mouse is not read in that frame. Input that starts over UI is ignored, so buttons can be used
 * without turning the model. ShowOrbital swaps the displayed orbital by hiding the parts in
 * currentParts and attaching the new entry's parts under the pivot at a fixed local orientation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class OrbitalViewer : MonoBehaviour
{
    public Transform pivot; // Inspectorで作成したPivotをアサイン

    [Header("Input Settings")]
    public float rotationSpeed = 5f;     // マウス用
    public float touchRotationSpeed = 0.2f; // タッチ用

    [Header("Coordinate Settings")]
    public Vector3 defaultRotation = new Vector3(-90, 45, 0); // 「向き」扱い

    [Header("Zoom Settings")]
    public float zoomSpeed = 5f;         // マウス用
    public float touchZoomSpeed = 0.05f; // タッチ用
    /// <summary>
    /// Clamp takes maxZ as its lower bound, so camera z stays between -500 and -0.5.
    /// </summary>
    public float minZ = -0.5f;    // これより近づかない（マイナス値）
    public float maxZ = -500f;    // これより遠ざからない（マイナス値）
    
    [Header("UI Settings")]
    public RectTransform uiIgnoreArea; // Toolbarの領域
    public TextMeshProUGUI currentOrbitalNameText; // 現在表示中の軌道名を表示するText
    /// <summary>
    /// Set only when a single touch begins and kept for the rest of that touch, so a swipe that
    /// starts on the toolbar never rotates the model.
    /// </summary>
    private bool isDraggingUI = false; // UI上からのドラッグ状態
    /// <summary>
    /// Holds the parts now shown, so the next ShowOrbital call can hide them.
    /// </summary>
    private System.Collections.Generic.List<GameObject> currentParts = new System.Collections.Generic.List<GameObject>();

    void Update()
    {
        // 1. タッチパネルの入力を優先
        if (Input.touchCount > 0)
        {
            HandleTouchInput();
        }
        else
        {
            HandleMouseInput();
        }
    }

    private void HandleMouseInput()
    {
        // UIクリック中は回転を無視する
        if (EventSystem.current.IsPointerOverGameObject()) return;

        // 回転（左ドラッグ）
        if (Input.GetMouseButton(0))
        {
            // Mouse axes are per-frame movement, so a faster drag turns the model further.
            float x = Input.GetAxis("Mouse X") * rotationSpeed;
            float y = Input.GetAxis("Mouse Y") * rotationSpeed;
            ApplyRotation(x, y);
        }

        // ズーム（ホイール）
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        // A wheel step of 0.1 times zoomSpeed 5 moves the camera 0.5 units toward +z.
        if (scroll != 0)
        {
            ApplyZoom(scroll * zoomSpeed);
        }
    }

    private void HandleTouchInput()
    {
        // Three or more touches do nothing.
        if (Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);

            // タッチ開始時にUI上かどうかを判定
            if (touch.phase == TouchPhase.Began)
            {
                // This test uses the toolbar rectangle rather than the EventSystem; with no camera
                // passed, the point is tested as a screen-space overlay point.
                if (uiIgnoreArea != null && RectTransformUtility.RectangleContainsScreenPoint(uiIgnoreArea, touch.position))
                    isDraggingUI = true;
                else
                    isDraggingUI = false;
            }

            // UI上のドラッグなら回転を無視
            if (isDraggingUI) return;

            // 回転：指1本のスライド
            if (touch.phase == TouchPhase.Moved)
            {
                // A 10-pixel swipe times 0.2 turns the model 2 degrees.
                float x = touch.deltaPosition.x * touchRotationSpeed;
                float y = touch.deltaPosition.y * touchRotationSpeed;
                ApplyRotation(x, y);
            }
        }
        // ズーム：指2本のピンチ
        else if (Input.touchCount == 2)
        {
            Touch touch0 = Input.GetTouch(0);
            Touch touch1 = Input.GetTouch(1);

            // UIタッチ中のピンチを無視
            if (EventSystem.current.IsPointerOverGameObject(touch0.fingerId) || 
                EventSystem.current.IsPointerOverGameObject(touch1.fingerId))
                return;
            // 2本指の距離の変化量を計算
            Vector2 touch0PrevPos = touch0.position - touch0.deltaPosition;
            // The previous finger positions are rebuilt from this frame's deltas to get the finger
            // spacing one frame earlier.
            Vector2 touch1PrevPos = touch1.position - touch1.deltaPosition;
            float prevMagnitude = (touch0PrevPos - touch1PrevPos).magnitude;
            float currentMagnitude = (touch0.position - touch1.position).magnitude;
            // Spreading the fingers from 100 to 120 pixels gives 20, and 20 × 0.05 moves the
            // camera 1 unit toward +z.
            float difference = currentMagnitude - prevMagnitude;

            ApplyZoom(difference * touchZoomSpeed);
        }
    }

    // 共通の回転処理
    private void ApplyRotation(float x, float y)
    {
        if (pivot != null)
        {
            // Both turns are about world axes, so a horizontal drag always spins about the
            // screen's vertical however the model is already turned.
            pivot.Rotate(Vector3.up, -x, Space.World);
            pivot.Rotate(Vector3.right, y, Space.World);
        }
    }

    // 共通のズーム処理
    private void ApplyZoom(float zoomAmount)
    {
        // 画面中央（つまりカメラ）を明示的に指定で拡大縮小する
        Camera cam = Camera.main;
        // Orthographic cameras are left unchanged, because moving them along z would not change
        // the apparent size.
        if (cam != null && !cam.orthographic)
        {
            // 新しいZ座標を計算
            float newZ = cam.transform.position.z + zoomAmount;
            
            // maxZ と minZ の範囲に制限
            newZ = Mathf.Clamp(newZ, maxZ, minZ);
            
            // カメラの位置を反映
            cam.transform.position = new Vector3(cam.transform.position.x, cam.transform.position.y, newZ);
        }
    }

    /// <summary>
    /// Old parts are hidden and moved back under the parent that the new entry's first part has at
    /// that moment.
    /// </summary>
    public void ShowOrbital(OrbitalParser.OrbitalData data)
    {
        // 1. 現在表示中のパーツをすべて元の場所へ戻して非表示にする
        foreach (var oldPart in currentParts)
        {
            oldPart.SetActive(false);
            // ペアレントを data.orbitalParts の親に戻す
            if (data.orbitalParts != null && data.orbitalParts.Count > 0) oldPart.transform.SetParent(data.orbitalParts[0].transform.parent);
        }
        // Cleared even when the new entry has no parts, so nothing stays listed as shown.
        currentParts.Clear();

        // 2. 新しい軌道ペアの処理
        if (data.orbitalParts == null) return;
        
        // Pivotの回転だけ、毎回デフォルトにリセットする
        if (pivot != null)
        {
            // The user's earlier rotation is discarded; the fixed orientation comes from
            // defaultRotation on each part instead.
            pivot.rotation = Quaternion.identity;
        }

        foreach (var part in data.orbitalParts)
        {
            part.SetActive(true);
            	
            // 1. 親を「Pivot」に繋ぐ
            if (pivot != null) part.transform.SetParent(pivot);

            // 2. 親がPivot直下なので、ローカルでの座標は「0」で良い
            part.transform.localPosition = Vector3.zero; 
            // 向き（Pivotはidentityのままで、part自身を回す）
            part.transform.localRotation = Quaternion.Euler(defaultRotation);
            // Each part of the orbital is placed at the pivot's origin, so the parts overlap as
            // one shape.
            part.transform.localScale = Vector3.one;
            
            currentParts.Add(part);
        }
        // ここでテキストを更新
        if (currentOrbitalNameText != null)
        {
            // E.g. "3dxy軌道".
            currentOrbitalNameText.text = $"{data.displayName}軌道";
        }
    }  
}

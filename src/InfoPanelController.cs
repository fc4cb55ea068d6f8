using UnityEngine;

public class InfoPanelController : MonoBehaviour
{
    [Header("UI Objects")]
    [SerializeField] private GameObject infoPanel;
    [SerializeField] private GameObject openButton; // 開くボタン自体

    private void Start()
    {
        OpenPanel();
    }

    // パネルを開く（ボタンから呼ぶ）
    public void OpenPanel()
    {
        if (infoPanel != null)
        {
            infoPanel.SetActive(true);
        }
        
        if (openButton != null)
        {
            openButton.SetActive(false); // 開いている間は「開く」ボタンを隠す
        }
    }
    
    public void ClosePanel()
    {
        if (infoPanel != null)
        {
            infoPanel.SetActive(false);
        }
        
        if (openButton != null)
        {
            openButton.SetActive(true); // 閉じている間は「開く」ボタンを表示する
        }
    }
    
    // アプリケーションを終了
    public void OnClickExit()
    {
        Application.Quit();

#if UNITY_EDITOR
        UnityEditor.EditorApplication.isPlaying = false;
#endif
    }

}

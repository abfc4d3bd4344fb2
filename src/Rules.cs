/*
 * Runs a single level. Start reveals the canvas, flashes the white overlay out and records where
 * the player spawns. The player is then held inactive for a short delay before a temporary object
 * is removed. Each frame it counts "Enemy"-tagged objects and activates the portal once none
 * remain and no Item exists. It kills the player on leaving the play area and toggles pause with
 * P. The kill sequence freezes time, shatters the player and covers the screen. It then counts a
 * death, spawns a fresh player from the prefab and uncovers the screen. isPlayerAlive stops a
 * second kill sequence from starting while one runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Rules : MonoBehaviour
{
    /// <summary>
    /// Five opaque RGBA colours in this order: white, red, yellow, green, cyan.
    /// </summary>
    public readonly Color[] powerupColors = new Color[] { new Color(1, 1, 1, 1), new Color(1, 0, 0, 1), new Color(1, 1, 0, 1), new Color(0, 1, 0, 1), new Color(0, 1, 1, 1) };

    public bool isPlayerAlive;
    public GameObject player;
    public GameObject playerPrefab;
    private Vector3 playerSpawnPosition;
    public CameraManager mainCamera;
    private Portal portal;
    private int nextScene;
    private float startLevelDelay;
    private int enemiesRemaining;
    private bool isLastLevel;
    private bool isPaused;
    public GameObject PauseText;
    [SerializeField]
    public LayerMask layerMaskPlatform;
    [SerializeField]
    public LayerMask solidObjects;
    private GameObject white;
    private GameObject canvas;
    public PhysicsMaterial2D slipMaterial;
    public GameObject[] numbers;

    // Start is called before the first frame update
    void Start()
    {
        //pra acabar com o black screen antes do branco
        canvas = GameObject.Find("Canvas");
        canvas.GetComponent<CanvasGroup>().alpha = 1;

        white = GameObject.Find("branco");
        StartCoroutine(white.GetComponent<WhiteInOut>().FlashOut());

        PauseText.GetComponent<Image>().enabled = false;

        startLevelDelay = 1.0f;
        
        // For example, a scene at build index 2 gives nextScene 3, which marks it as the last
        // level.
        nextScene = SceneManager.GetActiveScene().buildIndex+1;
        if (nextScene>=3)
        {
            this.isLastLevel = true;
        }
        else
        {
            this.isLastLevel = false;
        }
        player = GameObject.Find("player");
        mainCamera = GameObject.Find("Main Camera").GetComponent<CameraManager>();
        portal = GameObject.Find("portal").GetComponent<Portal>();
        //pegar elementos necessários pelo start no início da fase
        isPlayerAlive = true;
        isPaused = false;
        // Captured once at load, and every respawn uses this same point.
        playerSpawnPosition = player.transform.localPosition;
        // contar o número de inimigos na tela só precisa ser feito 1 vez que é quando o level é carregado
        enemiesRemaining = GameObject.FindGameObjectsWithTag("Enemy").Length;
        StartCoroutine(DelaySpawn());

    }
    // Update is called once per frame
    void Update()
    {
        // verifica o numero de inimigos na cena
        CheckEnemiesRemaining();

        //se o player existe (não está morto), então
        if (player)
        {
            // morte por cair no poço sem fundo
            if (player.transform.position.y < -6 || player.transform.position.x > 12 || player.transform.position.x < -12)
            {
                // Out of bounds means below y -6 or beyond x ±12. This fires every frame while
                // outside, and StartKill ignores repeats.
                StartKill();
            } 
        }

        // lógica do botão de pausar
        if (Input.GetKeyDown(KeyCode.P) && isPlayerAlive)
        {
            // Pausing is only possible while the player is alive, so it cannot interrupt the kill
            // sequence.
            if (!isPaused)
            {
                Pause();
            }
            else
            {
                Resume();
            }
        }
    }

    private void FixedUpdate()
    {
    }

    public bool CheckPlayerAlive()
    {
        return isPlayerAlive;

    }

    private void CheckEnemiesRemaining()
    {
        enemiesRemaining = GameObject.FindGameObjectsWithTag("Enemy").Length;
        // FindObjectOfType yields null when no Item exists. The portal is activated on every frame
        // this holds, not just once.
        if ((enemiesRemaining == 0) && (!FindObjectOfType<Item>()))
        {
            portal.Activate();
        }
    }

    public void StartKill()
    {
        if (CheckPlayerAlive() == true)
        {
            Debug.Log("starting to kill player");
            StartCoroutine(KillPlayer());
        }
        else
        {
            Debug.Log("player is still dead, so nothing will be done");
        }
    }

    private void Restart()
    {
        KillPlayer();
    }

    private IEnumerator KillPlayer()
    {
        // Set first so that StartKill and the pause key are blocked for the whole sequence.
        isPlayerAlive = false;
        SetTimeScale(0);
        mainCamera.StartCameraShake(0, 0.2f);
        // Real-time waits are needed because scaled time is stopped, which makes a 0.2 s
        // freeze-frame with camera shake.
        yield return new WaitForSecondsRealtime(0.2f);
        SetTimeScale(1);
        mainCamera.StopCameraShake();
        GameObject fragments = player.GetComponent<Player>().Die();
        yield return new WaitForSecondsRealtime(0.2f);
        yield return StartCoroutine(white.GetComponent<WhiteInOut>().SmoothLeftSlideIn());
        // The fragments are destroyed only after the overlay fully covers the screen.
        Destroy(fragments);
        Data.AddOneDeath();
        Debug.Log("deaths: "+Data.GetDeathCount());
        ReinstanceLevel();
        // Restored after the new player exists but before the overlay slides away.
        isPlayerAlive = true;
        yield return null;
        yield return StartCoroutine(white.GetComponent<WhiteInOut>().SmoothLeftSlideOut());
        player.GetComponent<Player>().Activate();
        
    }

    /// <summary>
    /// A value of 1 restores the fixed step to 0.02. Any other value scales the current step, so x
    /// = 0.5 turns 0.02 into 0.01.
    /// </summary>
    private void SetTimeScale(float x)
    {
        if (x == 1)
        {
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
        }
        else
        {
            Time.timeScale = x;
            Time.fixedDeltaTime = Time.fixedDeltaTime * Time.timeScale;
        }
    }

    private void Pause()
    {
        SetTimeScale(0);
        player.GetComponent<Player>().Deactivate();
        this.isPaused = true;
        StartCoroutine(PausedAnimation());
    }

    private void Resume()
    {
        SetTimeScale(1);
        player.GetComponent<Player>().Activate();
        // Hidden explicitly because the blink may have left the text visible.
        PauseText.GetComponent<Image>().enabled = false;
        this.isPaused = false;
    }

    IEnumerator PausedAnimation()
    {
        // Toggles every real second. The loop ends at the first check after Resume clears
        // isPaused.
        while (this.isPaused)
        {
            PauseText.GetComponent<Image>().enabled = !PauseText.GetComponent<Image>().enabled;
            yield return new WaitForSecondsRealtime(1f);
        }
        yield return null;
    }

    private IEnumerator DelaySpawn()
    {
        player.GetComponent<Player>().Deactivate();
        // Waits one frame, then one scaled second, before removing "temp chao" and handing control
        // to the player.
        yield return null;
        yield return new WaitForSeconds(startLevelDelay);
        Destroy(GameObject.Find("temp chao"));
        player.GetComponent<Player>().Activate();
        yield return null;
    }

    public void GoToNextLevel()
    {
        Debug.Log("PRÓXIMO NÍVEL PRÓXIMO NÍVEL PRÓXIMO NÍVEL PRÓXIMO NÍVEL PRÓXIMO NÍVEL ");
        SceneManager.LoadScene(Data.GetNextScene());
    }

    private void ReinstanceLevel()
    {
        // cria o player com as coordenadas do local de spawn tiradas no começo do script
        player = Instantiate(playerPrefab, playerSpawnPosition, Quaternion.identity);
        Debug.Log(player.name);
    }
}

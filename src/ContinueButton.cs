/*
 * Adjusts the main menu's buttons at start. On platforms flagged as unable to quit, it hides the
 * exit button and rewires controller navigation around the settings button. When no level is in
 * progress, it hides this object and makes the new game button the first selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ContinueButton : MonoBehaviour
{
    [SerializeField] GameObject continueButton;
    [SerializeField] GameObject newGameButton;
    private void Start()
    {
        
        GameObject exitButton = GameObject.Find("ExitButton");
        GameObject settingsButton = GameObject.Find("SettingsButton");
        
        GameObject secondLastButton = exitButton;
        // When the platform cannot quit, the settings button takes the exit button's place as the
        // target for moving up from new game.
        if (NikBehaviour.Platform.GetFlags().HasFlag(NikPlatformFlags.CannotQuit))
        {
            secondLastButton = settingsButton;

            Button settingsUiButton = settingsButton.GetComponent<Button>();
            Navigation settingsNavigation = settingsUiButton.navigation;
            // Navigation is a struct, so each button's copy is edited and then assigned back;
            // without the assignment the change would be lost.
            settingsNavigation.selectOnDown = GameObject.Find("English").GetComponent<Button>();
            settingsUiButton.navigation = settingsNavigation;
            exitButton.SetActive(false);

            Button continueUiButton = continueButton.GetComponent<Button>();
            Navigation continueNavigation = continueUiButton.navigation;
            continueNavigation.selectOnUp = settingsUiButton;
            continueUiButton.navigation = continueNavigation;
            EventSystem.current.SetSelectedGameObject(null);
        }

        // An empty or whitespace current level means there is nothing to continue, so new game
        // becomes the first selection.
        if (string.IsNullOrWhiteSpace(LevelManager.instance.currentLevel))
        {
            FindAnyObjectByType<MainMenu>().GetComponent<SetFirstSelectedOnStart>().firstSelected = newGameButton;
            EventSystem.current.firstSelectedGameObject = newGameButton;

            Button newGameUiButton = newGameButton.GetComponent<Button>();
            Navigation newGameNavigation = newGameUiButton.navigation;
            newGameNavigation.selectOnUp = secondLastButton.GetComponent<Button>();
            newGameUiButton.navigation = newGameNavigation;

            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(newGameButton);



            gameObject.SetActive(false);
        }
    }
}

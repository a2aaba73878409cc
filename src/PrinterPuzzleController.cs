/*
 * Each printer's hack components are linked back to this controller in Awake. The chained Can
 * checks gate every step on the earlier choices, on no open screen, on no running print and on no
 * finished print. Choices go into a BlueprintConfig that is created on demand and kept across
 * scene loads. OpenSubPuzzle shows one screen at a time and hands its sub-puzzle the parameters, a
 * result callback and CloseUI. Printing ends through the static OnBlueprintPrintingComplete, which
 * reaches every enabled controller through a static list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The 3D printer (EP2): its hacks open, in order, the blueprint, material and temperature
/// screens, each a sub-puzzle that has to be solved before the next opens; the power hack then
/// prints. The choices are kept in the ProgressionMgr's BlueprintConfig.
/// </summary>
public class PrinterPuzzleController : MonoBehaviour
{
    /// <summary>
    /// Only enabled controllers are listed: OnEnable adds them and OnDisable removes them, so the
    /// static completion call can reach the one that is printing.
    /// </summary>
    private static readonly List<PrinterPuzzleController> controllers = new List<PrinterPuzzleController>();

    [SerializeField] private SelectBlueprintHack selectBlueprintHack;
    [SerializeField] private SelectMaterialHack selectMaterialHack;
    [SerializeField] private SelectTemperatureHack selectTemperatureHack;
    [SerializeField] private PowerPrinterPuzzleHack powerHack;

    [SerializeField] private GameObject selectBlueprintUIPrefab;
    [SerializeField] private GameObject selectMaterialUIPrefab;
    [SerializeField] private GameObject selectTemperatureUIPrefab;
    [SerializeField] private GameObject printingUIPrefab;
    [SerializeField] private string[] materialPuzzlePrefabs;

    [SerializeField] private DynamicEvent[] activateOnPrintComplete;

    private GameObject openUI;
    private bool printing;

    private BlueprintConfig Config
    {
        get
        {
            ProgressionMgr progression = GlobalSingletonWrapper<ProgressionMgr>.Instance;
            // The config is built only when the ProgressionMgr has none, and DontDestroyOnLoad
            // keeps the choices through scene changes.
            if (progression.BlueprintConfig == null)
            {
                GameObject configObject = new GameObject("BlueprintConfig");
                DontDestroyOnLoad(configObject);
                progression.BlueprintConfig = configObject.AddComponent<BlueprintConfig>();
            }
            return progression.BlueprintConfig;
        }
    }

    private void Awake()
    {
        if (selectBlueprintHack != null) { selectBlueprintHack.SetOwnerPrinterPuzzleController(this); }
        if (selectMaterialHack != null) { selectMaterialHack.SetOwnerPrinterPuzzleController(this); }
        if (selectTemperatureHack != null) { selectTemperatureHack.SetOwnerPrinterPuzzleController(this); }
        if (powerHack != null) { powerHack.SetOwnerPrinterPuzzleController(this); }
    }

    private void OnEnable()
    {
        controllers.Add(this);
    }

    private void OnDisable()
    {
        controllers.Remove(this);
    }

    public bool CanSelectBlueprint()
    {
        // The later checks build on this one; for example, with materials chosen but no
        // temperature, CanSelectTemperature is true and CanBeginPrintingBlueprint is false.
        return openUI == null && !printing && !Config.Printed;
    }

    public bool CanSelectMaterials()
    {
        return CanSelectBlueprint() && Config.BlueprintSelected;
    }

    public bool CanSelectTemperature()
    {
        return CanSelectMaterials() && Config.MaterialsSelected;
    }

    public bool CanBeginPrintingBlueprint()
    {
        return CanSelectTemperature() && Config.TemperatureSelected;
    }

    /// <summary>
    /// A new blueprint undoes the later choices.
    /// </summary>
    public void LaunchSelectBlueprintUI()
    {
        OpenSubPuzzle(selectBlueprintUIPrefab, this, solved =>
        {
            // Choosing a blueprint again, even unsuccessfully, resets materials and temperature,
            // so they must be done once more.
            Config.BlueprintSelected = solved;
            Config.MaterialsSelected = false;
            Config.TemperatureSelected = false;
        });
    }

    public void LaunchSelectMaterialUI()
    {
        // The material screen is given the prefab names for its levels, while the other screens
        // are given this controller.
        OpenSubPuzzle(selectMaterialUIPrefab, new PrinterPuzzleMaterialManager.GameParameters(materialPuzzlePrefabs), solved =>
        {
            Config.MaterialsSelected = solved;
            Config.TemperatureSelected = false;
        });
    }

    public void LaunchSelectTemperatureUI()
    {
        OpenSubPuzzle(selectTemperatureUIPrefab, this, solved => Config.TemperatureSelected = solved);
    }

    public void BeginPrintingBlueprint()
    {
        printing = true;
        if (printingUIPrefab != null)
        {
            // Until completion, printing keeps every Can check false; CloseUI later destroys this
            // screen.
            openUI = (GameObject)Instantiate(printingUIPrefab);
        }
    }

    /// <summary>
    /// The print has finished: the printing controllers close their screen and fire their events.
    /// </summary>
    public static void OnBlueprintPrintingComplete(BlueprintConfig config)
    {
        // With a null config no print is recorded, yet the printing controllers are still closed
        // and fire their events.
        if (config != null)
        {
            config.Printed = true;
        }
        // The loop runs over a snapshot, so controllers enabled or disabled while events start do
        // not change it.
        PrinterPuzzleController[] current = controllers.ToArray();
        for (int i = 0; i < current.Length; i++)
        {
            if (current[i].printing)
            {
                current[i].printing = false;
                current[i].CloseUI();
                DynamicEvent.StartEvents(current[i].activateOnPrintComplete);
            }
        }
    }

    private void OpenSubPuzzle<T>(GameObject prefab, T parameters, Action<bool> onSolved)
    {
        // A launch while a screen is already open is ignored.
        if (prefab == null || openUI != null)
        {
            return;
        }
        openUI = (GameObject)Instantiate(prefab);
        // The sub-puzzle is found by the interface for this T; when none matches, the screen is
        // shown without being initialized.
        IPrinterPuzzleSubPuzzle<T> subPuzzle = openUI.GetComponentInChildren<IPrinterPuzzleSubPuzzle<T>>();
        if (subPuzzle != null)
        {
            subPuzzle.InitializePuzzle(parameters, onSolved, CloseUI);
        }
    }

    private void CloseUI()
    {
        if (openUI != null)
        {
            Destroy(openUI);
            openUI = null;
        }
    }
}

/*
 * Builds and runs the enemy waves for a level. A context-menu action seeds Unity's random
 * generator and fills every spawner's wave table. For each wave it buys units with a budget that
 * grows from wave to wave, then splits those units across randomly chosen spawners. At runtime,
 * Update advances currentWave whenever no wave units remain and counts down WAVE_TIMEOUT.
 * GenerateWave then gives each spawner a new WavePointManager holding that wave's creeps, and the
 * level is won after the last wave. SpawnRoamers separately spawns roaming enemies, one per frame,
 * until a kill-score budget is used up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using UnityEngine;
using Random = UnityEngine.Random;

public class EnemyWavesGenerator : MonoBehaviour
{
    /// <summary>
    /// Seconds spent waiting between waves; once it reaches WAVE_TIMEOUT the next wave launches,
    /// and GenerateWave sets it back to zero.
    /// </summary>
    [HideInInspector]
    public float timer;
    public UILabel timeBeforeNextWave;
    public UILabel waveAnnonceLabel;
    public UILabel waveCounterLabel;

    /// <summary>
    /// Set in Start from the difficulty; multiplied by currentWave to give the rank of wave creeps
    /// and roamers.
    /// </summary>
    private float additionalRankPerWave;
    public int minRoamersRank;

    public bool infinite;

    public int maxWaves;

    public static readonly float WAVE_TIMEOUT = 20f;
    public static readonly float STRONGEST_WAVE_MULT = 1.4f;
    public static readonly float BASE_SCORE = 100f;
    public static readonly float SCORE_GROWTH_PER_WAVE = 50f;
    public static readonly int STRONGEST_UNITS_EVERY_NTH_WAVES = 7;
    public static readonly int UNIQUE_WAVES_MULT = 3;

    public int seed;
    public float levelPointsAdd;

    public UnitDescription[] units;
    public WaveSpawnerDescription[] descriptors;

    /// <summary>
    /// Zero-based, and starting at -1 so that the first increment in Update yields wave 0.
    /// </summary>
    public int currentWave = -1;

    [HideInInspector]
    public bool waitingWaveTimeout;

    private GameObject skipWaveButton;

    [ContextMenu("Generate waves")]
    private void GenerateWavesBySeed()
    {
        // The budget grows by a growth step that itself grows: with levelPointsAdd 10, waves 0 to
        // 3 get 100, 150, 210 and 280 points.
        float scorePerWave = BASE_SCORE;
        float scorePerWaveGrowth = SCORE_GROWTH_PER_WAVE;

        descriptors.ForEach(desc =>
        {
            // Tables hold maxWaves * UNIQUE_WAVES_MULT entries, so with maxWaves 10 there are 30
            // distinct waves for infinite mode to cycle through.
            desc.waves = new WaveDescription[maxWaves * UNIQUE_WAVES_MULT];
        });

        // A fixed seed makes the generated tables reproducible.
        Random.seed = seed;

        for (int i = 0; i < maxWaves * UNIQUE_WAVES_MULT; i++)
        {
            GenerateWaveBySeed(i, scorePerWave);
            scorePerWave += scorePerWaveGrowth;
            scorePerWaveGrowth += levelPointsAdd;
        }
    }

    private void GenerateWaveBySeed(int waveIndex, float pointsLimit)
    {
        var mult = GetPointsMultForWave(waveIndex);

        var spawnersAtMap = descriptors.Select(x => x.spawner).ToList();
        // True for indices 6, 13, 20 and so on, that is, every seventh wave counting from one.
        var strongest = (waveIndex + 1) % STRONGEST_UNITS_EVERY_NTH_WAVES == 0;
        var initialLimit = pointsLimit;

        // The strongest and final waves get a 1.4x budget, so 200 points becomes 280.
        if (strongest || waveIndex == maxWaves - 1)
        {
            pointsLimit *= STRONGEST_WAVE_MULT;
            initialLimit *= STRONGEST_WAVE_MULT;
        }

        var activeWavesCount = strongest
            ? spawnersAtMap.Count + 1
            : Mathf.CeilToInt(Random.Range(1.1f, spawnersAtMap.Count - 0.1f));

        // Spends pointsLimit through ref, so afterwards it holds the leftover that appears as PL
        // in the wave name; initialLimit keeps the full budget, shown as TP.
        var unitsAvailable = BuyUnitsForWave(waveIndex, mult, ref pointsLimit, strongest);

        // Shuffles the spawners and takes a random number of them. Because the integer
        // Random.Range excludes its upper bound, this is between 1 and Count - 1 once there are
        // two or more spawners.
        var spawners = spawnersAtMap.OrderBy(x => Random.value).Take(Random.Range(1, spawnersAtMap.Count)).ToList();

        // Keeps handing out units until every bought type has a count of zero; a type that has run
        // out gets no more.
        while (unitsAvailable.Where(unitHolder => unitHolder.Value.monsterCount > 0).Any())
        {
            // Halved after each spawner, so the first spawner in the shuffled order gets the
            // largest shares and later ones get smaller portions.
            float power = 1f;

            spawners.ForEach(spawner =>
            {

                // Slower unit types, by UnitStats.speed, are handed out first within each spawner.
                unitsAvailable.Where(unitHolder => unitHolder.Value.monsterCount > 0).OrderBy(unitHolder => unitHolder.Key.GetComponent<UnitStats>().speed).ForEach(unitHolder =>
                {
                    // For a remaining count n of 2 or more, the range gives 1..n-1; with n = 1 it
                    // gives 1. Scaled by power and rounded up, this never exceeds n and is always
                    // at least 1, so the outer loop terminates. For example, n = 5 and power 0.5
                    // with a roll of 3 hands out 2.
                    var unitsCount = Mathf.CeilToInt(Random.Range(1, unitHolder.Value.monsterCount) * power);

                    AddUnitsToWave(descriptors.Where(x => x.spawner == spawner).First(), waveIndex,
                        unitHolder.Key, unitsCount);
                    unitHolder.Value.monsterCount -= unitsCount;
                });

                power /= 2f;
            });
        }

        // Every descriptor gets a named entry at this index, even spawners that received no units,
        // so runtime lookups find an entry rather than null.
        descriptors.Select(x => x.waves).ForEach(waves =>
        {
            if (waves[waveIndex] == null)
            {
                waves[waveIndex] = new WaveDescription();
            }

            waves[waveIndex].GenerateName(waveIndex,
                "PL: " + Mathf.FloorToInt(pointsLimit) + "  TP:" + Mathf.FloorToInt(initialLimit) +
                "  ST: " + (strongest || waveIndex == maxWaves - 1));
        });
    }

    /// <summary>
    /// Merges counts into an existing entry for the same prefab, so a spawner's wave lists each
    /// unit type once.
    /// </summary>
    private void AddUnitsToWave(WaveSpawnerDescription description, int waveIndex, GameObject unitType, int count)
    {
        if (description.waves[waveIndex] == null)
        {
            description.waves[waveIndex] = new WaveDescription();
        }

        var waveDescription = description.waves[waveIndex];

        if (waveDescription.wave.Where(x => x.monsterPrefab == unitType).Any())
        {
            waveDescription.wave.Where(x => x.monsterPrefab == unitType).First().monsterCount += count;
        }
        else
        {
            var unit = new WavePointManager.WaveObjectDescription();
            unit.monsterPrefab = unitType;
            unit.monsterCount = count;
            waveDescription.wave.Add(unit);
        }
    }

    /// <summary>
    /// Repeatedly picks an unlocked unit (dayStarts &lt;= index) whose cost, killScore times the
    /// wave multiplier, fits the remaining points, and buys a random number of it. The loop stops
    /// when nothing is affordable. Strongest waves always take the highest-scoring affordable unit.
    /// For example, 280 points at cost 50 allows up to 5, and buying 3 leaves 130.
    /// </summary>
    private Dictionary<GameObject, WavePointManager.WaveObjectDescription> BuyUnitsForWave(int index,
        float multWaveIndex, ref float pointsLimit, bool strongest)
    {
        var res = new Dictionary<GameObject, WavePointManager.WaveObjectDescription>();

        var ok = true;

        while (ok)
        {
            // A ref parameter cannot be captured by a lambda, hence the local copy.
            var limit = pointsLimit;
            var unitsAvailable =
                units.Where(x => x.dayStarts <= index).Where(x => x.unit.GetComponent<UnitStats>().killScore * multWaveIndex <= limit)
                    .Select(x => x.unit).ToList();

            ok = unitsAvailable.Any();

            if (ok)
            {
                var unit = strongest
                    ? unitsAvailable.OrderByDescending(x => x.GetComponent<UnitStats>().killScore).First()
                    : unitsAvailable[Random.Range(0, unitsAvailable.Count())];

                var unitSelected = unit.GetComponent<UnitStats>();

                var score = unitSelected.killScore * multWaveIndex;
                var monstersCountCanBuy = Mathf.FloorToInt(pointsLimit / score);

                if (monstersCountCanBuy >= 1)
                {
                    // The integer Range excludes the top, so this buys 1 to canBuy - 1, or exactly
                    // 1 when only one is affordable.
                    var monstersCount = Mathf.FloorToInt(Random.Range(1, monstersCountCanBuy));

                    if (res.ContainsKey(unit))
                    {
                        res[unit].monsterCount += monstersCount;
                    }
                    else
                    {
                        res[unit] = new WavePointManager.WaveObjectDescription();
                        res[unit].monsterCount = monstersCount;
                    }

                    pointsLimit -= (monstersCount * score);
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Unit cost rises linearly with the wave index, starting at 1x for wave 0, and uses the MASTER
    /// rate regardless of the difficulty chosen in Start.
    /// </summary>
    private float GetPointsMultForWave(int waveIndex)
    {
        return 1f + Consts.CREEP_SPAWN_RANK_POINTS_MULT * waveIndex *
            (1f / Consts.SPAWNER_RANK_PER_WAVE_MASTER);
    }

    private void Awake()
    {
        skipWaveButton = GameObject.Find(Consts.NAME_UI_HOLDER).transform.FindChild("UIHolder")
            .FindChild("SkipWaveTimeoutButton").gameObject;

        winLost = GameObject.Find(Consts.NAME_GAME).GetComponent<WinLostScript>();

        // A serialized 0 is treated like -1, so the first increment still lands on wave 0.
        if (currentWave == 0)
        {
            currentWave = -1;
        }

        // Spawner objects start hidden; GenerateWave passes them to WavePointManager as
        // spawnDisplay.
        descriptors.Select(x => x.spawner).ForEach(x => { x.gameObject.SetActive(false); });
    }

    private void Start()
    {
        infinite = false;

        // Only INFINITE enables wave wrapping; an unlisted difficulty throws.
        switch (AppState.Instance.currentLevelDifficulty)
        {
            case LevelDifficulty.CASUAL:
                additionalRankPerWave = 1f / Consts.SPAWNER_RANK_PER_WAVE_CASUAL;
                break;
            case LevelDifficulty.NORMAL:
                additionalRankPerWave = 1f / Consts.SPAWNER_RANK_PER_WAVE_MASTER;
                break;
            case LevelDifficulty.HARDCORE:
                additionalRankPerWave = 1f / Consts.SPAWNER_RANK_PER_WAVE_HARD;
                break;
            case LevelDifficulty.INFINITE:
                additionalRankPerWave = 1f / Consts.SPAWNER_RANK_PER_WAVE_INFINITE;
                infinite = true;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    [HideInInspector]
    public int currentWaveUnits;
    [HideInInspector]
    public WinLostScript winLost;

    private void Update()
    {
        // After the last wave (index maxWaves - 1) is cleared, Update increments currentWave to
        // maxWaves, and this branch fires on the following frame.
        if (currentWaveUnits == 0 && currentWave >= maxWaves && !infinite)
        {
            timeBeforeNextWave.gameObject.SetActive(false);
            waveCounterLabel.gameObject.SetActive(false);
            skipWaveButton.SetActive(false);
            winLost.DoWin();
        }
        else
        {
            // LaunchWaveImmediatly forces this branch by setting timer to WAVE_TIMEOUT.
            if (timer >= WAVE_TIMEOUT && waitingWaveTimeout)
            {
                GenerateWave();
                waitingWaveTimeout = false;
                skipWaveButton.SetActive(false);
            }
            else
            {
                // Setting waitingWaveTimeout makes the increment happen once per cleared wave
                // rather than once per frame.
                if (currentWaveUnits == 0 && !waitingWaveTimeout && (currentWave <= maxWaves || infinite))
                {
                    currentWave++;
                    waitingWaveTimeout = true;
                    skipWaveButton.SetActive(true);
                }
                else if (currentWaveUnits == 0 && waitingWaveTimeout)
                {
                    // The countdown advances only while the field is clear and a wave is pending.
                    timer += Time.deltaTime;

                    var timeToWave = Mathf.Max(WAVE_TIMEOUT - timer, 0f);

                    timeBeforeNextWave.text = timeToWave.ToTimeString();
                    timeBeforeNextWave.gameObject.SetActive(true);
                }
                else if (currentWaveUnits > 0)
                {
                    timeBeforeNextWave.gameObject.SetActive(false);
                }
            }
        }

        if (!infinite)
        {
            waveCounterLabel.text = string.Format(ConstText.DISPLAY_DAY, (currentWave + 1), maxWaves);
        }
        else
        {
            waveCounterLabel.text = string.Format(ConstText.NOTIFICATION_DAY, (currentWave + 1));
        }
    }

    /// <summary>
    /// The int budget becomes the float half of the pair; the coroutine is started by name.
    /// </summary>
    public void SpawnRoamers(Vector3 position, int power)
    {
        StartCoroutine("DoRoamersSpawn", new KeyValuePair<Vector3, float>(position, power));
    }

    /// <summary>
    /// The first half of the budget always uses the first unit flagged appearsInBuilding. The rest
    /// is drawn at random from flagged units unlocked by currentWave. Each spawned enemy adds its
    /// killScore to the total, so with a budget of 100 and a first unit scoring 10, five of them
    /// are spawned before random picks begin. If no unit is unlocked, the budget is marked spent.
    /// </summary>
    private System.Collections.IEnumerator DoRoamersSpawn(KeyValuePair<Vector3, float> parameters)
    {
        float power = 0f;

        while (power < parameters.Value)
        {
            Transform enemySelected = null;

            if (power < parameters.Value / 2f)
            {
                enemySelected = units.Where(x => x.appearsInBuilding).First().unit.transform;
            }
            else
            {
                var availableUnits =
                    units.Where(x => x.appearsInBuilding && x.dayStarts <= currentWave)
                        .Select(x => x.unit.transform)
                        .ToList();

                if (availableUnits.Any())
                    enemySelected = availableUnits[Random.Range(0, availableUnits.Count())];
            }

            if (enemySelected != null)
            {
                // Spawns at a random point within DEFAULT_CIRCLE_RADIUS of the target, flattened
                // to y = 0.
                var enemyClone = PoolManager.Pools[Consts.POOL_ENEMIES].Spawn(enemySelected, parameters.Key + trueZeroCoordinateY(Random.insideUnitSphere * Consts.DEFAULT_CIRCLE_RADIUS), Quaternion.identity);
                var hiveUnit = enemyClone.GetComponent<HiveUnit>();
                var stats = enemyClone.GetComponent<UnitStats>();
                var agent = enemyClone.GetComponent<NavMeshAgent>();

                // Gives a random avoidance priority from 51 to 99, since the integer upper bound
                // is excluded.
                agent.avoidancePriority = Random.Range(51, 100);

                hiveUnit.behaviour = HiveUnit.HiveBehaviour.ROAMING_TERRITORY;
                hiveUnit.destination = parameters.Key;
                power += stats.killScore;

                stats.speed *= Random.Range(0.9f, 1.1f);
                // Rank grows with the wave but never drops below minRoamersRank.
                stats.rank = Mathf.Max(Mathf.FloorToInt(additionalRankPerWave * currentWave), minRoamersRank);

                yield return null;
            }
            else
            {
                power = parameters.Value;
            }
        }
    }

    private void GenerateWave()
    {
        timer = 0;

        waveAnnonceLabel.gameObject.SetActive(true);
        waveAnnonceLabel.text = "" + (currentWave + 1);

        // In infinite mode the wave number wraps, and it is then reduced modulo the table length.
        // With maxWaves 10 and 30 entries, infinite wave 23 uses entry 3.
        var waveIndex = infinite ? currentWave % maxWaves : currentWave;

        foreach (WaveSpawnerDescription desc in descriptors)
        {
            var localWaveIndex = waveIndex % desc.waves.Length;
            WaveDescription wave = desc.waves[localWaveIndex];

            if (wave != null)
            {
                // Each spawner with a wave entry gets its own new GameObject carrying a
                // WavePointManager configured for this wave.
                var pointManager = new GameObject().AddComponent<WavePointManager>();

                pointManager.gameObject.transform.position = desc.spawner.position;
                pointManager.wavesGenerator = this;
                pointManager.spawnDisplay = desc.spawner.gameObject;
                pointManager.wave = currentWave;
                pointManager.rank = Mathf.FloorToInt(additionalRankPerWave * currentWave);
                pointManager.creeps = wave.wave;
            }
        }

        timer = 0;

        StartAnnounceHide();
        AppState.Instance.levelStatistics.daysPassed = currentWave + 1;
    }

    public void LaunchWaveImmediatly()
    {
        // Awards score for the seconds skipped; skipping with timer at 5 pays for 15 seconds.
        AppState.Instance.levelStatistics.earnedScore +=
            Mathf.FloorToInt(Consts.WAVE_PER_SECOND_SCORE * (WAVE_TIMEOUT - timer));

        timer = WAVE_TIMEOUT;
    }

    private void StartAnnounceHide()
    {
        var component = gameObject.AddComponent<RealTimeWaiterComponent>();
        component.waitTime = Consts.DEFAULT_DAY_NOTIFICATION_DELAY;
        // This string must match the HideWaveAnnonce method name.
        component.broadcastMessage = "HideWaveAnnonce";
    }

    private void HideWaveAnnonce()
    {
        waveAnnonceLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Despite the name, this sets y to DEFAULT_UNIT_HEIGHT_OFFSET, whereas trueZeroCoordinateY
    /// uses 0.
    /// </summary>
    public Vector3 zeroCoordinateY(Vector3 vector)
    {
        return new Vector3(vector.x, Consts.DEFAULT_UNIT_HEIGHT_OFFSET, vector.z);
    }

    public Vector3 trueZeroCoordinateY(Vector3 vector)
    {
        return new Vector3(vector.x, 0, vector.z);
    }

    [Serializable]
    public class WaveSpawnerDescription
    {
        public Transform spawner;
        public WaveDescription[] waves;
    }

    [Serializable]
    public class WaveDescription
    {
        public string name = string.Empty;
        public List<WavePointManager.WaveObjectDescription> wave = new List<WavePointManager.WaveObjectDescription>();

        /// <summary>
        /// Builds names such as "4 Spider_3  PL: 12  TP:280  ST: True", or uses "None" in place of
        /// the unit list when the wave is empty.
        /// </summary>
        public void GenerateName(int indexOfDescriptor, string postfix)
        {
            name = string.Empty + indexOfDescriptor + " ";

            if (wave.Any())
            {
                wave.ForEach(x => { name += x.monsterPrefab.name + "_" + x.monsterCount + " "; });
            }
            else
            {
                name += "None";
            }

            name = name + " " + postfix;
        }
    }

    [Serializable]
    public class UnitDescription
    {
        public GameObject unit;
        /// <summary>
        /// The earliest wave index at which this unit can be bought for waves or chosen as a random
        /// roamer.
        /// </summary>
        public int dayStarts;
        /// <summary>
        /// Marks units eligible for SpawnRoamers.
        /// </summary>
        public bool appearsInBuilding;
    }
}

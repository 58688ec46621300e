/*
 * Spawns and drives the monsters. Every TickTime seconds Update calls Tick on each living monster
 * with a shared rising tick index, and tops up when at most half of MaxMonsters remain and budget
 * is left. SpawnWave spends a per-wave point budget on monsters picked by weight, placing each at
 * a spawn position clear of monsters, players and heart pickups. Each monster reports death
 * through OnDie; when the last one dies with the budget spent, the wave rises, the budget becomes
 * 200 times the wave and a new wave spawns at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MonsterManager : Singleton<MonsterManager>
{
    [Serializable]
    public class WeightedMonster
    {
        public Monster monster;
        /// <summary>
        /// Relative chance: weight 2 is picked twice as often as weight 1.
        /// </summary>
        public float weight = 1;
    }

    public List<WeightedMonster> MonsterPrefabs = new List<WeightedMonster>();
    public float TickTime = 1f;
    public List<Monster> AllMonsters { get; private set; } = new List<Monster>();
    /// <summary>
    /// Reduced by each spawned monster's Score and can go below zero.
    /// </summary>
    int Budget = BudgetPerWave;
    int Wave = 1;
    float NextTick;
    public float MinSpawnDist = 1;
    public int Score;

    public int MaxMonsters = 5;

    const int BudgetPerWave = 200;

    int TickIndex;

    bool IsValidSpawn(Vector3 pos)
    {
        // All three checks compare squared distances against MinSpawnDist squared.
        if (AllMonsters.Any((monster) => { return (monster.transform.position - pos).sqrMagnitude < MinSpawnDist * MinSpawnDist; }))
        {
            return false;
        }

        if (GameManager.Instance.Players.Any((player) => { return (player.transform.position - pos).sqrMagnitude < MinSpawnDist * MinSpawnDist; }))
        {
            return false;
        }

        if (HeartPickup.AllHeartPickups.Any((heart) => { return (heart.transform.position - pos).sqrMagnitude < MinSpawnDist * MinSpawnDist; }))
        {
            return false;
        }

        return true;
    }

    public void SpawnWave()
    {
        // Each pass spawns one monster. The loop stops when the budget is spent, the cap is
        // reached, or there is no spawn point or monster prefab.
        while (Budget > 0 && AllMonsters.Count < MaxMonsters)
        {
            var validSpawns = GameManager.Instance.ValidSpawnPositions.Where((pos) => { return IsValidSpawn(pos); });

            // With no clear position, any spawn position is allowed, even one near a monster or
            // player.
            if (validSpawns.Count() == 0)
            {
                Debug.LogWarning("No valid spawn positions");
                validSpawns = GameManager.Instance.ValidSpawnPositions;
            }

            if (validSpawns.Count() > 0 && MonsterPrefabs.Count > 0)
            {
                var affordableMonsters = MonsterPrefabs.Where((monster) => { return monster.monster.Score <= Budget; });

                // If nothing fits the remaining budget, any prefab may be chosen; its cost can
                // push Budget negative, ending the loop.
                if (affordableMonsters.Count() == 0)
                {
                    affordableMonsters = MonsterPrefabs;
                }

                Monster monster = null;
                var totalWeight = affordableMonsters.Sum(item => item.weight);
                // Weighted pick: weights 1 and 3 total 4; a roll of 2.5 drops to 1.5 after the
                // first, then to -1.5, so the second is chosen.
                var randWeight = UnityEngine.Random.Range(0, totalWeight);

                foreach (var item in affordableMonsters)
                {
                    randWeight -= item.weight;
                    if (randWeight <= 0)
                    {
                        monster = item.monster;
                        break;
                    }
                }

                SpawnMonster(monster, validSpawns.RandomElement());
                Budget -= monster.Score;
            }
            else
            {
                break;
            }

        }
    }

    Monster SpawnMonster(Monster prefab, Vector3 position)
    {
        // Parented under the manager.
        var monster = Instantiate(prefab, transform);
        monster.gameObject.SetActive(true);
        monster.transform.position = position;

        // Routes this monster's death back to MonsterDeath.
        monster.OnDie.AddListener(MonsterDeath);
        AllMonsters.Add(monster);
        monster.PlaySpawnAnim();
        return monster;
    }

    void MonsterDeath(CombatEntity entity)
    {
        var monster = entity as Monster;
        AllMonsters.Remove(monster);

        if (AllMonsters.Count == 0)
        {
            // If budget remains, the same wave just keeps spawning.
            if (Budget <= 0)
            {
                if (FancyQualitySettings.GetVariable<bool>(FancyQualitySettings.Setting.ChangePaletteWithWave))
                {
                    ColourPaletteSprite.GeneratePalette();
                }
                Wave++;
                GameManager.Instance.SetWave(Wave);
                // Example: wave 3 gets a budget of 600.
                Budget = BudgetPerWave * Wave;
                // Makes the next Update tick immediately.
                NextTick = Time.time;
            }
            SpawnWave();
        }
    }

    void Update()
    {
        if (GameManager.IsPaused)
        {
            // Pushes the deadline forward while paused so paused time does not count toward a
            // tick.
            NextTick += Time.deltaTime;
            return;
        }

        if (Time.time >= NextTick)
        {
            AllMonsters.ForEach((item) => { item.Tick(TickIndex); });
            TickIndex++;
            NextTick = Time.time + TickTime;

            // Integer division: MaxMonsters 5 refills at 2 or fewer.
            if (AllMonsters.Count <= MaxMonsters / 2 && Budget > 0)
            {
                SpawnWave();
            }
        }
    }
}

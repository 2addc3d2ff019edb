/*
 * Characters enter the list only through CreateCharacter, which adds the component to the given
 * object, and leave it only through Clear. The start handler is registered in SingletonAwake and
 * removed in OnDestroy, so a destroyed manager stops reacting. Once started, AccumulatedTime grows
 * by 66 each frame: after three turns it reads 198.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameFramework
{
    /// <summary>
    /// Keeps the battle's characters, its seeded random numbers and the lockstep turns: after
    /// "LOCKSTEP_GAME_START" every frame is one turn of LockstepTurnLength ms.
    /// </summary>
    public class CharacterManager : Singleton<CharacterManager>
    {
        public const int LockstepTurnLength = 66;

        readonly List<Character> characters = new List<Character>();
        readonly Observer observer = new Observer();
        System.Random random = new System.Random(0);
        bool lockstepStarted;

        public int AccumulatedTime { get; private set; }

        protected override void SingletonAwake()
        {
            base.SingletonAwake();
            // Registered for the manager's lifetime; Clear resets the flag, so the next match
            // waits for another start message.
            observer.AddMethod("LOCKSTEP_GAME_START", (object message) => { lockstepStarted = true; });
            observer.RegisterMessage();
        }

        void OnDestroy()
        {
            observer.RemoveMessage();
        }

        void Update()
        {
            if (!lockstepStarted)
            {
                return;
            }
            // Time advances before the turn runs, so a character reading AccumulatedTime during
            // the first turn sees 66, not 0.
            AccumulatedTime += LockstepTurnLength;
            // A copy, so a character created during a turn waits for the next frame; the truth
            // test skips destroyed components still in the list.
            foreach (Character character in characters.ToArray())
            {
                if (character)
                {
                    character.OnLockstepTurn(LockstepTurnLength);
                }
            }
        }

        public void InitRandom(int seed)
        {
            // The same seed gives the same sequence of GetNextRandom results; until this is
            // called, seed 0 is used.
            random = new System.Random(seed);
        }

        /// <summary>
        /// A number from min up to, but excluding, max.
        /// </summary>
        public int GetNextRandom(int min, int max)
        {
            return random.Next(min, max);
        }

        public T CreateCharacter<T>(GameObject go) where T : Character
        {
            T character = go.AddComponent<T>();
            characters.Add(character);
            return character;
        }

        public List<Character> FindCharacters(Predicate<Character> match)
        {
            return characters.FindAll(match);
        }

        public List<T> FindCharacters<T>() where T : Character
        {
            List<T> result = new List<T>();
            foreach (Character character in characters)
            {
                if (character is T)
                {
                    result.Add((T)character);
                }
            }
            return result;
        }

        /// <summary>
        /// Forgets the characters of the last match and stops its lockstep.
        /// </summary>
        public void Clear()
        {
            characters.Clear();
            lockstepStarted = false;
            AccumulatedTime = 0;
        }
    }
}

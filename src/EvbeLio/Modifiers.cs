/*
 * Supplies easing curves over normalized time, each with a helper that attaches it to an Action.
 * Every curve has two overloads: the float form maps time01 to a value, and the Action form passes
 * that function to addModifier and returns the same action, so the calls can be chained.
 */
using UnityEngine;

using EvbeLio;

namespace EvbeLio {
    public static class Modifiers {

        public static float onem(float time01) {
            return 1 - time01;
        }

        public static Action onem(Action action) {
            action.addModifier(onem);
            return action;
        }

        /// <summary>
        /// For time01 in 0..1 this gives values from -1 to 0.
        /// </summary>
        public static float mone(float time01) {
            return time01 - 1;
        }

        public static Action mone(Action action) {
            action.addModifier(mone);
            return action;
        }

        public static float sin1(float time01) {
            return Mathf.Sin(time01 * Mathf.PI / 2f);
        }

        public static Action sin1(Action action) {
            action.addModifier(sin1);
            return action;
        }

        /// <summary>
        /// Rises from 0 to 1 at time01 0.5 and falls back to 0 at 1. sin4 covers a full period and
        /// goes negative in its second half.
        /// </summary>
        public static float sin2(float time01) {
            return Mathf.Sin(time01 * Mathf.PI);
        }

        public static Action sin2(Action action) {
            action.addModifier(sin2);
            return action;
        }

        public static float sin4(float time01) {
            return Mathf.Sin(time01 * Mathf.PI * 2f);
        }

        public static Action sin4(Action action) {
            action.addModifier(sin4);
            return action;
        }

        public static float cos1(float time01) {
            return Mathf.Cos(time01 * Mathf.PI / 2f);
        }

        public static Action cos1(Action action) {
            action.addModifier(cos1);
            return action;
        }

        public static float cos2(float time01) {
            return Mathf.Cos(time01 * Mathf.PI);
        }

        public static Action cos2(Action action) {
            action.addModifier(cos2);
            return action;
        }

        public static float cos4(float time01) {
            return Mathf.Cos(time01 * Mathf.PI * 2f);
        }

        public static Action cos4(Action action) {
            action.addModifier(cos4);
            return action;
        }

        /// <summary>
        /// Eases out fast: at 0.5 it gives 1 - 2^-5 = 0.96875. The formula reaches only about 0.999
        /// at 1, so values from 1 on are clamped to exactly 1.
        /// </summary>
        public static float expout(float time01) {
            return 
                time01 >= 1.0f  
                ? 1.0f 
                : (-Mathf.Pow(2f, (-10f * time01 / 1f)) + 1f);
        }

        public static Action expout(Action action) {
            action.addModifier(expout);
            return action;
        }
    }
}

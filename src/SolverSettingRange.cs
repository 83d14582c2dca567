namespace Melmedex.SolverManager.ServerLib
{
    /// <summary>
    /// Represents a generic class that holds solver setting information.
    /// </summary>
    public class SolverSettingRange<T> : ISolverSettingRange<T>, ISolverSettingRange
    {
        #region Class Fields

        /// <summary>
        /// Holds the generic lower limit of this setting.
        /// </summary>
        T minimum;

        /// <summary>
        /// Holds the generic upper limit (inclusive) of this setting.
        /// </summary>
        T maximum;

        #endregion


        #region Constructors

        /// <summary>
        /// Creates a new instance of SolverSettingRange.
        /// </summary>
        /// <param name="min">Minimum value for the setting.</param>
        /// <param name="max">Maximum value for the setting.</param>
        public SolverSettingRange(T min, T max) {
            // The bounds are stored as given; nothing checks that min is not above max.
            minimum = min;
            maximum = max;
        }

        #endregion


        #region Properties

        /// <summary>
        /// Gets or sets the lower limit of this setting.
        /// </summary>
        public T Minimum {
            get { return minimum; }
            set { minimum = value; }
        }

        /// <summary>
        /// Gets or sets the upper (and inclusive) limit of this setting.
        /// </summary>
        public T Maximum {
            get { return maximum; }
            set { maximum = value; }
        }

        #endregion


        #region ISolverSettingRange Members

        object ISolverSettingRange.Minimum {
            get {
                return minimum;
            }
            set {
                // The cast throws InvalidCastException when the object is not a T, and a null
                // throws for value types.
                minimum = (T)value;
            }
        }

        object ISolverSettingRange.Maximum {
            get {
                return maximum;
            }
            set {
                // Same cast rule as Minimum: the boxed value must be exactly T.
                maximum = (T)value;
            }
        }

        #endregion
    }
}

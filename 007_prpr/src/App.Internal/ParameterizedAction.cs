/*
 * Declares a generic delegate taking two arguments and returning nothing.
 */
using VELTELIX.Base;

namespace App.Internal
{
    delegate void ParameterizedAction<T1, T2>(T1 arg1, T2 arg2);
}

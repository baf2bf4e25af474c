/*************************************************//*!
\namespace Decompiler
\version 2.6.1.0
\date 3/19/2013 7:19:26 AM
\brief This file stores the class that pairs an LDC with a parameter.
**********************************************/

namespace Alrano.Utilities.Decompiler
{
    /*************************************************//*!
    \class SingleParameter
    \brief This class stores an LDC with its associated parameter.
    **********************************************/
    public class SingleParameter<TParameter, TLdc>
    {
        /*************************************************//*!
        \fn SingleParameter
        \brief Class constructor.
        \param ldc The LDC element to associate with this type.
        **********************************************/
        public SingleParameter(LengthDeviceCommand<TLdc> ldc)
        {
            // Parameter is not set by the constructor, so it keeps its default value until it is
            // assigned.
            LDC = ldc;
        }

        #region Properties

        /*************************************************//*!
        \property LDC
        \brief Stores the LengthDeviceCommand associated with this object.
        **********************************************/
        public LengthDeviceCommand<TLdc> LDC { get; set; }

        /*************************************************//*!
        \property Parameter
        \brief Stores the parameter associated with this object.
        **********************************************/
        public TParameter Parameter { get; set; }

        #endregion
    }
}

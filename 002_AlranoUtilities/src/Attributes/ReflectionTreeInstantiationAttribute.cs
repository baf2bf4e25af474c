using System;

/*************************************************//*!
\namespace Attributes
\brief This file contains the super tree instantiation attribute.
\version 2.6
\date 6/17/2014 8:50:58 AM
**********************************************/

namespace Alrano.Utilities.Attributes
{
    /*************************************************//*!
\class ReflectionTreeInstantiationAttribute
\brief This attribute defines a tree for node creation through reflection of 
another type.
**********************************************/
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ReflectionTreeInstantiationAttribute : Attribute
    {
        /*************************************************//*!
\fn ReflectionTreeInstantiationAttribute
\brief The constructor
\param nodeType The type to reference for reflection.
**********************************************/
        public ReflectionTreeInstantiationAttribute(Type nodeType)
        {
            // Stores the type whose reflection is used to build the tree's nodes.
            this.NodeType = nodeType;
        }

        /*************************************************//*!
       \property NodeType
       \brief The reference to the external class collection.
       \retval Type The type defined by the constructor parameter.
       **********************************************/
        public Type NodeType { get; private set; }
    }
}

/*
 * Declares a delegate type that takes one string and returns nothing.
 */
using System;
using BackgroundControl.Workflow;


namespace BackgroundControl.Workflow
{
    public delegate void test(String e);

}

using System;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Header of a batch of card transactions: conversion rates and date, check sum and message type.
    /// </summary>
    public interface ICardTransactionsBatchHeader
        : IBaseObject
    {
        Decimal BTCH { get; }

        Decimal? P094 { get; }

        Decimal? P093 { get; }

        DateTime? P028 { get; }

        Decimal? P029 { get; }

        Int32? MTID { get; }
    }
}

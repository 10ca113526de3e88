-- The gateway's own database (PostgreSQL, schema public). Re-runnable: drops its own objects first.
-- Names are unquoted, so PostgreSQL folds them to lower case; the code reads them case-insensitively.

DROP TABLE IF EXISTS PORTAL, PORTALCREDENTIAL, PAYMENTGATEWAYCONNECTION, EXTERNALCONNECTION, PAY005, PAY006,
  RESPONSECODE, PADEFAULT, CARDTYPE, PARAMETERSTORE, PARAMETERCOUNTER, PAYMENTSPLIT, PAYMENTHISTORY,
  POSTBACKPARAMETER, ECHECKPROFILE CASCADE;

-- A portal and the key it calls the service with.
CREATE TABLE PORTAL (
  PortalID      integer PRIMARY KEY,
  C_NAME        varchar(60) NOT NULL,
  C_KEY         varchar(100) NOT NULL
);

-- The portal's credentials for ModeK, each encrypted with the Encryptor key (AppSetting EncryptorKey).
CREATE TABLE PORTALCREDENTIAL (
  PortalID      integer PRIMARY KEY,
  C_PASSWORD    varchar(200) NOT NULL,
  C_KEY1        varchar(200) NOT NULL,
  C_KEY2        varchar(200) NOT NULL
);

-- The portal's processor: provider code (ThirdParty), URLs and ids; CSI's organization id.
CREATE TABLE PAYMENTGATEWAYCONNECTION (
  PortalID         integer PRIMARY KEY,
  C_THIRDPARTY     varchar(10) NOT NULL,
  C_URL1           varchar(300),
  C_URL2           varchar(300),
  C_URL3           varchar(300),
  C_URL4           varchar(300),
  C_URL5           varchar(300),
  C_ID1            varchar(100),
  C_ID2            varchar(100),
  C_ID3            varchar(100),
  C_ID4            varchar(100),
  I_ORGANIZATIONID integer
);

-- Where the portal's customer system lives.
CREATE TABLE EXTERNALCONNECTION (
  PortalID           integer PRIMARY KEY,
  C_BACKENDTYPE      varchar(10) NOT NULL,
  C_CONNECTIONSTRING varchar(300) NOT NULL,
  C_SCHEMA           varchar(30)
);

-- Card type -> payment (transaction) code; C_EXTSOURCE empty for the portal-wide code.
CREATE TABLE PAY005 (
  PortalID      integer NOT NULL,
  C_CARDTYPE    varchar(10) NOT NULL,
  C_EXTSOURCE   varchar(10) NOT NULL DEFAULT '',
  C_PAYMENTCODE varchar(10) NOT NULL,
  PRIMARY KEY (PortalID, C_CARDTYPE, C_EXTSOURCE)
);

-- The log: an S row before the processor is called, an A row with its answer (I_PARENTTRANS = the S row).
CREATE TABLE PAY006 (
  I_PAY006PK     serial PRIMARY KEY,
  PortalID       integer NOT NULL,
  C_CUSTOMER     varchar(20),
  C_ACCOUNT      varchar(20),
  C_TYPE         varchar(1) NOT NULL,
  T_DATETIME     timestamp NOT NULL,
  C_CALLCODE     varchar(10),
  C_THIRDPARTY   varchar(10),
  C_CONTROLCODE  varchar(60),
  Y_AMOUNT       numeric(12,2),
  C_BROWSERINFO  varchar(2000),
  I_PARENTTRANS  integer,
  C_EXTREFERENCE varchar(200),
  C_EXTSOURCE    varchar(10)
);
CREATE INDEX PAY006_PORTAL_DATE ON PAY006 (PortalID, T_DATETIME);

-- A processor's response codes and their texts, per portal and language.
CREATE TABLE RESPONSECODE (
  C_THIRDPARTY  varchar(10) NOT NULL,
  PortalID      integer NOT NULL,
  C_LANG        varchar(5) NOT NULL,
  C_CODE        varchar(30) NOT NULL,
  C_DESCRIPTION varchar(300) NOT NULL,
  PRIMARY KEY (C_THIRDPARTY, PortalID, C_LANG, C_CODE)
);

-- How a portal encrypts card and bank fields, per external source.
CREATE TABLE PADEFAULT (
  PortalID      integer NOT NULL,
  C_EXTSOURCE   varchar(10) NOT NULL,
  SALT          varchar(100) NOT NULL,
  ENCKEY        varchar(100) NOT NULL,
  ITERATION     integer NOT NULL,
  VECTOR        varchar(16) NOT NULL,
  PRIMARY KEY (PortalID, C_EXTSOURCE)
);

-- The card types a portal offers (per external source), with the processor's own code for each.
CREATE TABLE CARDTYPE (
  PortalID       integer NOT NULL,
  C_EXTSOURCE    varchar(10) NOT NULL DEFAULT '',
  C_CARDTYPE     varchar(10) NOT NULL,
  C_DESCRIPTION  varchar(60) NOT NULL,
  C_AUTHCARDTYPE varchar(10),
  PRIMARY KEY (PortalID, C_EXTSOURCE, C_CARDTYPE)
);

-- The parameter store: name/value rows of one payment (portal, external source, identifier).
CREATE TABLE PARAMETERSTORE (
  PortalID      integer NOT NULL,
  C_EXTSOURCE   varchar(10) NOT NULL,
  N_IDENTIFIER  double precision NOT NULL,
  C_NAME        varchar(60) NOT NULL,
  C_VALUE       varchar(2000),
  T_DATETIME    timestamp NOT NULL
);
CREATE INDEX PARAMETERSTORE_KEY ON PARAMETERSTORE (PortalID, C_EXTSOURCE, N_IDENTIFIER);

-- The last identifier handed out per portal and external source.
CREATE TABLE PARAMETERCOUNTER (
  PortalID      integer NOT NULL,
  C_EXTSOURCE   varchar(10) NOT NULL,
  N_COUNTER     double precision NOT NULL,
  PRIMARY KEY (PortalID, C_EXTSOURCE)
);

-- A split payment: each customer account's share of one payment (unique id).
CREATE TABLE PAYMENTSPLIT (
  PortalID      integer NOT NULL,
  C_EXTSOURCE   varchar(10) NOT NULL,
  N_UNIQUEID    double precision NOT NULL,
  C_CUSTOMER    varchar(20) NOT NULL,
  C_ACCOUNT     varchar(20) NOT NULL,
  Y_AMOUNT      numeric(12,2) NOT NULL
);

-- Stored payment methods (tokens) of a customer account.
CREATE TABLE PAYMENTHISTORY (
  I_PAYMENTHISTORYPK serial PRIMARY KEY,
  PortalID      integer NOT NULL,
  C_CUSTOMER    varchar(20) NOT NULL,
  C_ACCOUNT     varchar(20) NOT NULL,
  C_CCTOKEN     varchar(200),
  C_ECTOKEN     varchar(200),
  C_INFO        varchar(200),
  T_DATETIME    timestamp NOT NULL
);

-- Values a hosted page posts back, stored in order per customer account, external source and settle code.
CREATE TABLE POSTBACKPARAMETER (
  PortalID      integer NOT NULL,
  C_CUSTOMER    varchar(20) NOT NULL,
  C_ACCOUNT     varchar(20) NOT NULL,
  C_EXTSOURCE   varchar(10) NOT NULL,
  C_SETTLECODE  varchar(30) NOT NULL,
  I_ORDER       integer NOT NULL,
  C_VALUE       varchar(2000),
  PRIMARY KEY (PortalID, C_CUSTOMER, C_ACCOUNT, C_EXTSOURCE, C_SETTLECODE, I_ORDER)
);

-- Stored bank account profiles (FIS e-checks name them by id).
CREATE TABLE ECHECKPROFILE (
  I_PROFILEID     integer PRIMARY KEY,
  C_ACCOUNTNUMBER varchar(30) NOT NULL,
  C_ROUTINGNUMBER varchar(9) NOT NULL
);
